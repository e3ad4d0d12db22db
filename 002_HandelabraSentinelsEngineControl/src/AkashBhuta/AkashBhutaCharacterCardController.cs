/*
 * Controls the villain character card Akash Bhuta. The card's triggers depend on which side is
 * face up. On either side, a shuffle of the environment trash into its deck flips the card, at
 * most once per turn, using a turn-scoped card property as the guard. The front side plays villain
 * cards when environment targets enter play and discards the top environment card when villain
 * targets enter play. The flipped side does the same when such targets are destroyed. In advanced
 * and challenge games, extra damage reduction, immunity or end-of-turn damage are layered on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.AkashBhuta
{
    public class AkashBhutaCharacterCardController : VillainCharacterCardController
    {
        /// <summary>
        /// Property key checked by the shuffle trigger and set by FlipAkashBhutaResponse, so only
        /// the first environment shuffle in a turn flips the card.
        /// </summary>
        private const string HasFlippedThisTurn = "Has Flipped this turn";

        public AkashBhutaCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Lists the H - 1 highest-HP non-villain targets only when the card is flipped and the
            // game is advanced, matching the targets DealDamageToHighestResponse hits.
            SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, H - 1).Condition = () => this.CharacterCard.IsFlipped && this.TurnTaker.IsAdvanced;
        }

        public override void AddTriggers()
        {
            if (this.IsGameChallenge)
            {
                // Challenge games make the card ignore damage from villain or environment sources.
                // Damage from heroes still lands.
                this.AddImmuneToDamageTrigger(dd => dd.Target == this.Card && (dd.DamageSource.IsVillain || dd.DamageSource.IsEnvironment));
            }
            base.AddTriggers();
        }

        public override void AddSideTriggers()
        {
            // The environment controller is looked up once here, and the shuffle condition
            // compares against this captured reference.
            TurnTakerController ettc = this.GameController.FindEnvironmentTurnTakerController();

            //when the environment deck is shuffled
            this.AddSideTrigger(this.AddTrigger((ShuffleTrashIntoDeckAction s) => s.TurnTakerController == ettc && !this.HasBeenSetToTrueThisTurn(HasFlippedThisTurn), FlipAkashBhutaResponse, TriggerType.FlipCard, TriggerTiming.After));

            //if this card is not flipped
            if (!this.Card.IsFlipped)
            {
                AddSideTriggers(this.AddTargetEntersPlayTrigger((Card c) => c.IsEnvironment, (Card c) => this.PlayTheTopCardOfTheVillainDeckWithMessageResponse(null), TriggerType.PlayCard, TriggerTiming.After));
                AddSideTriggers(this.AddTargetEntersPlayTrigger((Card c) => c.IsVillain, (Card p) => this.DiscardCardsFromTopOfDeck(this.GameController.FindEnvironmentTurnTakerController(), 1, false, null, true, null), TriggerType.PlayCard, TriggerTiming.After));
                if (this.GameController.Game.IsAdvanced)
                {
                    // Advanced front side: damage dealt to every villain card is reduced by 1.
                    this.AddSideTrigger(AddReduceDamageTrigger((Card c) => c.IsVillain, 1));
                }
            }
            //if this card is flipped
            else
            {
                //when an environment target is destroyed
                Func<DestroyCardAction, bool> removeConditionDestroy = (DestroyCardAction dd) => dd.WasCardDestroyed && dd.CardToDestroy.Card.IsEnvironment && dd.CardToDestroy.Card.IsTarget;
                this.AddSideTrigger(this.AddTrigger<DestroyCardAction>(removeConditionDestroy, PlayTheTopCardOfTheVillainDeckWithMessageResponse, TriggerType.DestroyCard, TriggerTiming.After));
                //When a villain target is destroyed
                Func<DestroyCardAction, bool> discardCondition = (DestroyCardAction dd) => dd.WasCardDestroyed && dd.CardToDestroy.Card.IsVillain && dd.CardToDestroy.Card.IsTarget;
                this.AddSideTrigger(this.AddTrigger<DestroyCardAction>(discardCondition, p => this.DiscardCardsFromTopOfDeck(this.GameController.FindEnvironmentTurnTakerController(), 1, false, null, true, null), TriggerType.DiscardCard, TriggerTiming.After));

                if (this.GameController.Game.IsAdvanced)
                {
                    // Only the flipped advanced side deals damage at the end of the villain turn.
                    this.AddSideTrigger(this.AddEndOfTurnTrigger(tt => tt == this.TurnTaker, DealDamageToHighestResponse, TriggerType.DealDamage));
                }
            }
            AddDefeatedIfDestroyedTriggers();
        }

        private IEnumerator DealDamageToHighestResponse(PhaseChangeAction p)
        {
            IEnumerator coroutine;
            // Akash Bhuta deals 3 melee damage to each of the H - 1 highest-HP non-villain
            // targets. With H = 4, the three highest take 3 each.
            coroutine = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => !c.IsVillain, (Card c) => 3, DamageType.Melee, false, false, null, () => H - 1);
            // Under Unity the engine drives the coroutine. Otherwise it is run to completion at
            // once, and null is yielded so the method remains an iterator.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }


        private IEnumerator FlipAkashBhutaResponse(ShuffleTrashIntoDeckAction shuffle)
        {
            // The flag is marked before flipping, so a later environment shuffle this turn fails
            // the HasBeenSetToTrueThisTurn check and cannot flip the card back.
            this.SetCardPropertyToTrueIfRealAction(HasFlippedThisTurn);
            IEnumerator coroutine = this.FlipCard(CharacterCardController);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
