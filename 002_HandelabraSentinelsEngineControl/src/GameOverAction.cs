/*
 * Ends the game. On success it logs the ending text, marks the controller as really over with this
 * ending result and removes every trigger. It then stores persistent view values for defeated
 * villains or blitzed heroes, and checks each unresolved action for promo card unlocks and
 * achievements. Whether the ending counts as a victory depends both on the ending result and on
 * this action having succeeded, and SetViewBooleans branches on that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Performs the actions to handle the game ending, either in a victory or defeat.
    /// </summary>
    public class GameOverAction : GameAction
    {
        #region Constructors

        public GameOverAction(GameController gameController, EndingResult victoryOrDefeat, string ending, GameAction actionSource)
            : base(gameController)
        {
            this.EndingResult = victoryOrDefeat;
            this.EndingText = ending;
            this.ActionSource = actionSource;
        }

        public GameOverAction(CardSource cardSource, EndingResult victoryOrDefeat, string ending, GameAction actionSource)
            : this(cardSource.GameController, victoryOrDefeat, ending, actionSource)
        {
            this.CardSource = cardSource;
        }
        #endregion

        #region Properties

        /// <summary>
        /// On a victory, a villain is marked defeated only if its character identifier appears in
        /// this list. Any other villain is ignored.
        /// </summary>
        private static string[] VillainsToRecord = new string[]
        {
            "OmnitronCharacter",
            "SpiteCharacter",
            "GloomWeaverCharacter",
            "BaronBladeCharacter"
        };

        public EndingResult EndingResult { get; set; }
        public string EndingText { get; set; }

        /// <summary>
        /// The ending counts as a victory only if this action succeeded. Villain-destroyed victory, alternate victory,
        /// premature victory and OblivAeon victory all count.
        /// </summary>
        public bool ResultIsVictory
        {
            get
            {
                return IsSuccessful && (EndingResult == EndingResult.VillainDestroyedVictory || EndingResult == EndingResult.AlternateVictory || EndingResult == EndingResult.PrematureVictory || EndingResult == EndingResult.OblivAeonVictory);
            }
        }

        public GameAction ActionSource { get; private set; }

        #endregion

        #region Implementation
        protected override IEnumerator DoActionOnSuccess()
        {
            Log.Debug(LogName.Game, EndingText);
            this.GameController.IsRealGameOver = true;
            this.GameController.GameOverEndingResult = EndingResult;

            //remove all triggers
            this.GameController.RemoveTriggers(trigger => true, false);

            this.SetViewBooleans();

            //things like checking for unlocked cards and achievements
            IEnumerator coroutine = this.CheckForUnlocks();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // One more null is yielded after the unlock checks, whichever coroutine mode was used.
            yield return null;
        }

        /// <summary>
        /// On a victory, each villain controller found (with false passed to the finder) whose
        /// identifier is listed is marked defeated. If Haka is the only non-incapacitated hero, a
        /// last-hero-standing flag is stored. On any other ending, only the first villain
        /// controller matters. If its character card identifier is IronLegacyCharacter, each listed
        /// hero gets a has-lost-to flag.
        /// </summary>
        private void SetViewBooleans()
        {
            if (ResultIsVictory)
            {
                //log every villain
                foreach (TurnTakerController vtt in GameController.FindVillainTurnTakerControllers(false))
                {
                    // The victory branch matches on PromoIdentifierOrIdentifier, while the defeat
                    // branch below compares the plain Identifier.
                    string identifier = vtt.TurnTaker.CharacterCard.PromoIdentifierOrIdentifier;
                    if (VillainsToRecord.Contains(identifier))
                    {
                        GameController.SetVillainAsDefeated(identifier);
                    }
                }

                //check for haka challenge satisified (win with only haka left in play)
                if (GameController.IsOnlyNonIncapacitatedHero("Haka", "HakaCharacter"))
                {
                    GameController.SetPersistentValueInView(GameController.WasLastHeroStandingKey("HakaCharacter"), true);
                }
            }
            else
            {
                //log everyone who got blitzed
                TurnTakerController villainTTC = GameController.FindVillainTurnTakerControllers(false).FirstOrDefault();
                if (villainTTC != null)
                {
                    string identifier = villainTTC.TurnTaker.CharacterCard.Identifier;
                    if (identifier == "IronLegacyCharacter")
                    {
                        //IL blitzes these characters and records they did.
                        string[] characters = new string[] { "AbsoluteZeroCharacter", "BunkerCharacter", "TachyonCharacter", "TempestCharacter", "UnityCharacter", "TheWraithCharacter" };
                        foreach (HeroTurnTaker httHeroHasBeenBlitzed in GameController.AllHeroes)
                        {
                            // A hero with more than one character card is skipped even when its
                            // character card identifier is in the list.
                            if (!httHeroHasBeenBlitzed.HasMultipleCharacterCards && characters.Contains(httHeroHasBeenBlitzed.CharacterCard.Identifier))
                            {
                                GameController.SetPersistentValueInView(GameController.HasLostToVillainKey(httHeroHasBeenBlitzed.CharacterCard.Identifier, "IronLegacyCharacter"), true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UnresolvedActions is copied to a list first, so the loop walks a snapshot that later
        /// changes to that collection cannot disturb. For each action, the promo unlock check runs
        /// before the achievement check.
        /// </summary>
        private IEnumerator CheckForUnlocks()
        {
            List<GameAction> list = GameController.UnresolvedActions.ToList();

            foreach (GameAction ga in list)
            {
                IEnumerator coroutine = GameController.CheckForPromoCardUnlock(ga);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                coroutine = GameController.CheckForAchievements(ga);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
        #endregion

        public override string ToString()
        {
            return string.Format("[GameOverAction: EndingResult={0}, EndingText={1}, ResultIsVictory={2}]", EndingResult, EndingText, ResultIsVictory);
        }
    }
}
