/*
 * Implements a two-sided villain character card whose AddSideTriggers registers a different set of
 * triggers depending on whether the card is flipped, plus triggers shared by both sides. Many
 * effects depend on how many cards are under the card with identifier "SafeHouse", which the
 * safeHouse property looks up again on every access. In challenge games destruction is replaced:
 * status effects are cleared, the turn taker is swapped for another character, play skips to the
 * new turn taker's first phase with pretend game over set, and a one-shot phase trigger clears
 * that flag and starts the new turn taker's game. The _replacing flag, set when that swap begins,
 * stops the end-of-turn drug flip.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    public class SpiteAgentOfGloomCharacterCardController : VillainCharacterCardController
    {
        public SpiteAgentOfGloomCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Registering in the MakesIndestructible list lets the engine consult
            // AskIfCardIsIndestructible below.
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);

            // Each side shows the hero target its end-of-turn damage aims at: the highest HP while
            // unflipped and the lowest HP while flipped.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1).Condition = () => !this.Card.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1).Condition = () => this.Card.IsFlipped;
            // No replacement is in progress when the controller is built.
            _replacing = false;
        }

        /// <summary>
        /// The IsFlipped check decides which side's triggers are added. The Lab Raid and leave-play
        /// triggers above it and the defeat or replacement triggers at the end are added for either
        /// side.
        /// </summary>
        public override void AddSideTriggers()
        {
            // When Lab Raid would be played, this card deals damage instead.
            AddSideTrigger(this.AddTrigger<PlayCardAction>((PlayCardAction p) => p.CardToPlay.Identifier == "LabRaid", DealDamageInsteadResponse, new[] { TriggerType.CancelAction, TriggerType.DealDamage }, TriggerTiming.Before));

            // Villain drug cards and face down villain cards cannot leave play.
            AddSideTrigger(this.AddTrigger<MoveCardAction>((MoveCardAction m) => m.CardToMove.IsVillain && (m.CardToMove.IsDrug || m.CardToMove.IsFaceDownNonCharacter) && !m.Destination.IsInPlayAndNotUnderCard, (MoveCardAction m) => this.CancelAction(m, true, true), TriggerType.CancelAction, TriggerTiming.Before));

            // "At the start of the villain turn, if there are [H or more] cards under Safe House, flip this card. Otherwise, flip a face down villain card."
            //  Original Technique
            if (!this.Card.IsFlipped)
            {
                // At the start of the villain turn,
                this.AddSideTrigger(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, FlipSpiteOrDrugResponse, TriggerType.FlipCard));

                // Deals H infernal damage to the highest-HP hero target, then may flip a face-up
                // drug; see DealDamageAndFlipDrugResponse.
                this.AddSideTrigger(this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageAndFlipDrugResponse, new[] { TriggerType.DealDamage, TriggerType.FlipCard }));

                // In advanced games this is a second, separate end-of-turn trigger, so both
                // end-of-turn effects happen.
                if(IsGameAdvanced)
                {
                    // advanced technique - at the end of the villain turn, flips a face down non-character card.
                    AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => FlipFaceDownVillainCard(), TriggerType.FlipCard));
                }
            }
            //flipped
            else
            {
                // While this card is flipped, increase damage dealt by this card by the number of cards under Safe House.
                AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.Card), (DealDamageAction dd) => GetNumberOfCardsUnderSafeHouse()));

                // Whenever a card is put under Safe House, a player must draw a card.
                AddSideTrigger(this.AddTrigger<MoveCardAction>((MoveCardAction m) => m.Destination == this.safeHouse.UnderLocation, (MoveCardAction m) => this.SelectHeroToDrawCard(this.DecisionMaker), TriggerType.DrawCard, TriggerTiming.After));

                // Whenever a victim is destroyed, this card deals each hero 1 psychic damage.
                this.AddSideTrigger(this.AddTrigger((DestroyCardAction d) => d.CardToDestroy.Card.IsVictim && d.WasCardDestroyed, (DestroyCardAction d) => this.DealDamage(this.CharacterCard, (Card c) => c.IsHero, 1, DamageType.Psychic), TriggerType.DealDamage, TriggerTiming.After));

                // At the start of each hero turn, You may play a card from under Safe House.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, PlayToPlayResponse, TriggerType.PlayCard));

                // At the end of the villain turn, this card deals the lowest hero target H - 1 melee damage.
                AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, H - 1, DamageType.Melee), TriggerType.DealDamage));

                // Added on top of the flipped side's other end-of-turn damage trigger.
                if(IsGameAdvanced)
                {
                    // advanced technique - at the end of the villain turn, destroy a victim card.
                    AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsVictim, "victim"), false), TriggerType.DestroyCard));
                }
            }

            // In challenge games, destruction runs the Gloom Weaver replacement instead of adding
            // the normal defeat-on-destroy triggers.
            if (IsGameChallenge)
                AddReplaceSpiteWithGloomWeaverTriggers();
            else
                AddDefeatedIfDestroyedTriggers(false);
        }

        private void AddReplaceSpiteWithGloomWeaverTriggers()
        {
            // The replacement runs as a before-destroy action, so it happens ahead of the
            // destruction itself.
            AddBeforeDestroyAction((d) => ReplaceSpiteWithGloomWeaver());
        }

        /// <summary>
        /// Order matters: status effects are cleared first, then the turn taker is replaced. Only
        /// if the replacement yields a new turn taker are the phase trigger, the skip and the
        /// pretend-game-over flag set up.
        /// </summary>
        private IEnumerator ReplaceSpiteWithGloomWeaver()
        {
            _replacing = true;

            // Removes this controller's status-effect triggers and every status effect controller
            // in the game.
            RemoveTriggersWhere((t) => t.IsStatusEffect);
            this.GameController.RemoveAllStatusEffectControllers();

            List<ReplaceTurnTakerAction> storedResults = new List<ReplaceTurnTakerAction>();
            // The result is collected in storedResults so the new turn taker can be read once the
            // coroutine finishes.
            IEnumerator e = ReplaceTurnTaker(TurnTaker, "GloomWeaver", "GloomWeaverSkinWalkerCharacter", storedResults);
            // Each coroutine follows this pattern: under Unity it is yielded to the engine's
            // scheduler, otherwise it is run to completion on the spot and a single null is
            // yielded.
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(e);
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            ReplaceTurnTakerAction replaceAction = storedResults.FirstOrDefault();
            // If no action or no new turn taker came back, the method ends without skipping phases
            // or setting pretend game over.
            if (replaceAction != null && replaceAction.NewTurnTaker != null)
            {
                TurnPhase start = replaceAction.NewTurnTaker.TurnPhases.First();
                // Added before the skip so that it fires when play reaches the new turn taker's
                // first phase. It is kept in _pretendGameOverTrigger so the response can remove
                // it.
                _pretendGameOverTrigger = AddTrigger<PhaseChangeAction>((p) => p.ToPhase == start, RemoveTriggerAndTurnOffPretendGameOverAndPlayInitialCardsResponse, new[] { TriggerType.PretendGameOver }, TriggerTiming.After);

                e = SkipToTurnPhase(start);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(e);
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }

                // The flag stays set until the phase trigger's response turns it off.
                GameController.SetPretendGameOver(true);
            }
        }

        /// <summary>
        /// One-shot response: it clears pretend game over, removes its own trigger so it cannot
        /// fire again, then runs StartGame for the turn taker that owns the phase just reached.
        /// </summary>
        private IEnumerator RemoveTriggerAndTurnOffPretendGameOverAndPlayInitialCardsResponse(PhaseChangeAction action)
        {
            GameController.SetPretendGameOver(false);
            RemoveTrigger(_pretendGameOverTrigger);

            IEnumerator e = FindTurnTakerController(action.ToPhase.TurnTaker).StartGame();

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(e);
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield return null;
        }

        private IEnumerator FlipSpiteOrDrugResponse(PhaseChangeAction p)
        {
            IEnumerator e;
            // Compares against H. With H = 4, four or more cards under Safe House flip this card;
            // three flip a face-down villain card instead.
            if (GetNumberOfCardsUnderSafeHouse() >= H)
            {
                e = FlipCard(this);
            }
            else
            {
                e = FlipFaceDownVillainCard();
            }

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(e);
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Replaces a Lab Raid play. It sends a message, cancels the play, moves the card to this
        /// turn taker's trash, then deals 2 melee damage to every card matching IsHero.
        /// </summary>
        private IEnumerator DealDamageInsteadResponse(PlayCardAction p)
        {
            IEnumerator messageE = SendMessage(TurnTaker.Name + " would have played " + p.CardToPlay.Title + ", but will deal damage instead.", Priority.Medium, new Card[] { p.CardToPlay }, true);
            // Set before the cancel coroutine runs.
            p.AllowPutIntoPlayCancel = true;
            IEnumerator cancelE = this.CancelAction(p, false, true);
            IEnumerator moveToTrashE = MoveCard(p.CardToPlay, TurnTaker.Trash);
            IEnumerator damageE = DealDamage(CharacterCard, (Card c) => c.IsHero, 2, DamageType.Melee);

            // All four coroutines are created up front but only run here, in message, cancel,
            // trash, damage order.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(messageE);
                yield return GameController.StartCoroutine(cancelE);
                yield return GameController.StartCoroutine(moveToTrashE);
                yield return GameController.StartCoroutine(damageE);
            }
            else
            {
                GameController.ExhaustCoroutine(messageE);
                GameController.ExhaustCoroutine(cancelE);
                GameController.ExhaustCoroutine(moveToTrashE);
                GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
        }

        /// <summary>
        /// Damage always happens first. The drug flip follows only when cards under Safe House
        /// outnumber face-up drugs. With 3 under Safe House and 2 face-up drugs the decision maker
        /// selects one face-up drug in play to flip; with 2 and 2 nothing is flipped.
        /// </summary>
        private IEnumerator DealDamageAndFlipDrugResponse(PhaseChangeAction p)
        {

            IEnumerator e = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, H, DamageType.Infernal);

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(e);
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // Skipped once ReplaceSpiteWithGloomWeaver has set _replacing.
            if(!_replacing && GetNumberOfCardsUnderSafeHouse() > GetNumberOfFaceUpDrugs())
            {
                // Selection requires the drug to be in play with game text. GetNumberOfFaceUpDrugs
                // counts unflipped drugs without that filter.
                e = SelectAndFlipCards(DecisionMaker, new LinqCardCriteria((c) => c.IsInPlayAndHasGameText && c.IsDrug && !c.IsFlipped, () => "face up drug cards" ), 1, true);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(e);
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// If Safe House has no cards under it, the hero whose turn starts is not asked anything.
        /// On a yes, the hero selects a card from under Safe House to play and then plays a card
        /// from hand.
        /// </summary>
        private IEnumerator PlayToPlayResponse (PhaseChangeAction p)
        {
            List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
            TurnTaker tt = p.ToPhase.TurnTaker;
            if(tt.IsHero)
            {
                // Reads the turn taker from the phase being entered, so the question goes to the
                // hero whose turn is starting.
                HeroTurnTakerController httc = FindHeroTurnTakerController(tt.ToHero());
                if (safeHouse.UnderLocation.Cards.Count() > 0)
                {
                    IEnumerator e = MakeYesNoCardDecision(httc, SelectionType.PutUnderCardIntoPlay, safeHouse, null, storedResults);
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(e);
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                    }

                    if (DidPlayerAnswerYes(storedResults))
                    {
                        // optional lets the hero back out yet keep the
                        // follow-up play from hand.
                        e = SelectAndPlayCard(httc, (Card c) => safeHouse.UnderLocation.Cards.Contains(c), optional: true, noValidCardsMessage: "There are no cards under Safe House to put into play.");
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(e);
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                        }
                        e = SelectAndPlayCardFromHand(httc);
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(e);
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                        }
                    }
                }
            }
        }

        #region helper functions

        /// <summary>
        /// Counted fresh on each call, so the value follows cards as they move under or out of Safe
        /// House.
        /// </summary>
        private int GetNumberOfCardsUnderSafeHouse() {  return safeHouse.UnderLocation.Cards.Count(); }

        private int GetNumberOfFaceUpDrugs()
        {
            // Counts every unflipped drug card found, with no in-play or villain filter.
            return this.FindCardsWhere((c) => c.IsDrug && !c.IsFlipped).Count();
        }

        #endregion helper functions

        /// <summary>
        /// Works with the move-cancel trigger in AddSideTriggers: face-down villain non-character
        /// cards can neither be destroyed nor leave play.
        /// </summary>
        public override bool AskIfCardIsIndestructible(Card card)
        {
            // all face down non-characters are indestructible
            return card.IsVillain && card.IsFaceDownNonCharacter;
        }

        #region properties

        /// <summary>
        /// Searched on every access; First throws if no card has the identifier "SafeHouse".
        /// </summary>
        private Card safeHouse
        {
            get
            {
                return FindCardsWhere((c) => c.Identifier == "SafeHouse").First();
            }
        }

        /// <summary>
        /// Set to true when the replacement begins and never set back to false in this class.
        /// </summary>
        private bool _replacing;
        /// <summary>
        /// Holds the phase trigger from ReplaceSpiteWithGloomWeaver so its response can remove it.
        /// </summary>
        private ITrigger _pretendGameOverTrigger;

        #endregion properties
    }
}
