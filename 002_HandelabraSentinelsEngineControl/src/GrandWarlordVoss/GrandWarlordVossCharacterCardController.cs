/*
 * Runs Grand Warlord Voss's character card, whose rules depend on which side is face up.
 * AddSideTriggers checks IsFlipped and registers only that side's triggers. The front side flips
 * the card at the start of his turn when no minions are in play, and ends the game at ten or more.
 * The flipped side flips back once two or more minions are in play, and hits hero targets at the
 * end of his turn. Both sides reduce damage to Voss based on NumberOfMinionsInPlay, which is
 * counted again on every read, so each trigger sees the current board. Advanced and challenge
 * modes add extra effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
    public class GrandWarlordVossCharacterCardController : VillainCharacterCardController
    {
        public GrandWarlordVossCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Each extra text line has a Condition, so only the current side's information is
            // shown. The front side shows the minion count that drives its flip and game-over
            // checks. The back side shows the highest- and lowest-HP hero targets that its
            // end-of-turn damage will hit.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsMinion, "minion")).Condition = () => !this.Card.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1).Condition = () => this.Card.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1).Condition = () => this.Card.IsFlipped;
        }

        /// <summary>
        /// Counts every card in play that is a minion, whoever owns it. Nothing is cached, so the
        /// damage-reduction lambdas and the start-of-turn checks always use the live count.
        /// </summary>
        private int NumberOfMinionsInPlay
        {
            get
            {
                return this.GameController.FindCardsWhere((Card c) => c.IsMinion && c.IsInPlay).Count();
            }
        }
        /// <summary>
        /// The trigger set depends on IsFlipped, so this must be built again for each side. Adding
        /// a trigger to SideTriggers ties it to the current side rather than to the card as a
        /// whole.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!this.Card.IsFlipped)
            {
                // Front of card.
                this.SideTriggers.Add(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartOfTurnResponse, new TriggerType[] { TriggerType.FlipCard, TriggerType.GameOver }));

                // Reduce damage dealt to him by 2 for each minion in play.
                this.AddSideTrigger(this.AddReduceDamageTrigger((DealDamageAction dd) => this.NumberOfMinionsInPlay > 0, null, (DealDamageAction dd) => this.NumberOfMinionsInPlay * 2, (Card c) => c == this.Card));

                // Advanced: Reduce damage dealt by hero character cards by 1.
                if (IsGameAdvanced)
                {
                    // This rule applies only on the front side, so it stops applying once the card
                    // flips.
                    this.SideTriggers.Add(this.AddReduceDamageTrigger((DealDamageAction d) => d.DamageSource.IsHeroCharacterCard, 1));
                }
            }
            else
            {
                // Flipped.
                this.SideTriggers.Add(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlippedStartOfTurnResponse, TriggerType.FlipCard));

                // Reduce damage dealt to him by the number of minions in play.
                this.AddSideTrigger(this.AddReduceDamageTrigger((DealDamageAction dd) => this.NumberOfMinionsInPlay > 0, null, (DealDamageAction dd) => this.NumberOfMinionsInPlay, (Card c) => c == this.Card));
                // At the end of his turn:
                this.SideTriggers.Add(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlippedEndOfTurnResponse, TriggerType.DealDamage));
                // In advanced mode, the flipped side adds a second end-of-turn trigger that plays
                // the top villain card after the damage trigger.
                if (IsGameAdvanced)
                {
                    this.SideTriggers.Add(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayTheTopCardOfTheVillainDeckResponse, TriggerType.PlayCard));
                }
            }

            // Registered on both sides, so destroying Voss defeats him whichever way up he is.
            this.AddDefeatedIfDestroyedTriggers();
        }

        /// <summary>
        /// Both amounts scale with the hero count H. With H = 4, the highest-HP hero target takes 3
        /// energy damage, then the lowest-HP one takes 2 fire damage. With H = 2, the fire amount
        /// works out to 0.
        /// </summary>
        private IEnumerator FlippedEndOfTurnResponse (PhaseChangeAction phaseChange)
        {
            // ... H - 1 energy damage to the hero target with the highest HP, then 
            IEnumerator damageHighest = this.DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, this.GameController.Game.H - 1, Model.DamageType.Energy);
            // H - 2 fire damage to the hero target with the lowest HP.
            IEnumerator damageLowest = this.DealDamageToLowestHP(this.Card, 1, (Card c) => c.IsHero, this.GameController.Game.H - 2, Model.DamageType.Fire);
            // Every response uses the same pattern: under Unity the coroutine is yielded so the
            // engine can animate it, otherwise ExhaustCoroutine runs it straight through. Either
            // way, the highest-HP damage finishes before the lowest-HP damage starts.
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageHighest);
                yield return base.GameController.StartCoroutine(damageLowest);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageHighest);
                base.GameController.ExhaustCoroutine(damageLowest);
            }
            yield break;
        }

        private IEnumerator FlippedStartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // Two or more minions in play flips Voss back to his front side. With fewer, this
            // response does nothing.
            if (this.NumberOfMinionsInPlay >= 2)
            {
                IEnumerator flipcardE = FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(flipcardE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(flipcardE);
                }
            }
            yield break;
        }

        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // The count is read once so both checks use the same value. With 1 to 9 minions,
            // neither branch runs and the turn starts normally.
            int minionCount = this.NumberOfMinionsInPlay;
            // "At the start of his turn, if there are no minions in play, flip Grand Warlord Voss."
            if (minionCount == 0)
            {
                IEnumerator flipcardE = FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(flipcardE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(flipcardE);
                }
            }
            // "At the start of his turn, if there are ten or more minions in play, the heroes immediately lose the game."
            else if (minionCount >= 10)
            {
                string gameOverMessage = "The planet has been overrun by the Thorathian Army. Game over.";
                IEnumerator gameOverE = GameOver(EndingResult.AlternateDefeat, gameOverMessage);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(gameOverE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(gameOverE);
                }
            }
        }

        /// <summary>
        /// The base post-flip response runs to completion first. Only then does challenge mode play
        /// one extra villain card, so the extra play follows every flip this controller handles.
        /// </summary>
        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            IEnumerator coroutine = base.AfterFlipCardImmediateResponse();
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // Challenge: play the top card of the villain deck.
            if (IsGameChallenge)
            {
                IEnumerator playExtraCardE = PlayTopCardOfDeck(this.TurnTakerController);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(playExtraCardE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(playExtraCardE);
                }
            }
        }
    }
}
