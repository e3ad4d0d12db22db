/*
 * At the end of its own turn taker's turn, has a player destroy one equipment card and then one
 * component card. Drones are healed for the cards destroyed. The healing comes from a trigger
 * added just before the two destroys and removed right after them, so it reacts only to
 * destructions made during this response.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class MechaniAccumulatorCardController : CardController
    {
        public MechaniAccumulatorCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, phaseChange => DestroyCardsResponse(phaseChange), TriggerType.DestroyCard, null);
        }

        private IEnumerator DestroyCardsResponse(PhaseChangeAction phaseChange)
        {
            // The trigger requires the destroy's CardSource to be this controller, so destructions
            // by other cards in the same window heal nothing. Each matching destruction gives
            // drone cards 1 HP.
            var gainHPTrigger = AddTrigger<DestroyCardAction>(d => d.WasCardDestroyed && (IsEquipment(d.CardToDestroy.Card) || d.CardToDestroy.Card.IsComponent) && d.CardSource != null && d.CardSource.CardController == this, d => GainHP(DecisionMaker, (Card c) => c.IsDrone, 1), TriggerType.GainHP, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
            List<DestroyCardAction> destroyResults = new List<DestroyCardAction>();
            List<DestroyCardAction> componentDestroyResults = new List<DestroyCardAction>();
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment", true, false, null, null), false, destroyResults);
            IEnumerator destroyComponentCoroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsComponent, "component", true, false, null, null), false, componentDestroyResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(destroyComponentCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(destroyComponentCoroutine);
                yield return null;
            }
            // Removing the trigger after both destroys ends the healing. Without this, later
            // destructions by this card would keep healing drones.
            RemoveTrigger(gainHPTrigger, false);
            yield break;
        }
    }
}
