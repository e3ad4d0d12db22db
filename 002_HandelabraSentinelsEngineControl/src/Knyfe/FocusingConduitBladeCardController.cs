/*
 * Gives a power that deals 3 energy damage to a chosen target and then destroys this card. While
 * the card is in play, a trigger raises the hero's energy damage by 1. Once the card is destroyed,
 * the player is offered an equipment play from hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class FocusingConduitBladeCardController : CardController
    {
        public FocusingConduitBladeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The damage resolves before the card is destroyed, so the increase trigger is still
            // active and the 3 energy becomes 4.
            IEnumerator coroutine = base.SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Energy);
            IEnumerator coroutineRemove = DestroyCard(Card);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(coroutineRemove);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(coroutineRemove);
                yield return null;
            }

            yield break;
        }

        public override void AddTriggers()
        {
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Energy && dd.DamageSource.Card == CharacterCard, 1);
            // Only cards passing IsEquipment can be chosen, and the second argument passed is
            // true.
            AddAfterDestroyedAction((GameAction p) => SelectAndPlayCardFromHand(HeroTurnTakerController, true, null, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment")));
        }
    }
}
