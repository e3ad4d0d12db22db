/*
 * While in play, damage dealt by the villain character card is increased by 2. At the start of
 * this card's owner's turn, each player destroys one hero equipment card. Then a scion is chosen
 * and destroyed, and finally this card destroys itself, which removes the damage increase.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class TimeOfTribulationsCardController : CardController
    {
        public TimeOfTribulationsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Example: 1 damage from the villain character card becomes 3 while this card remains
            // in play.
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), 2, null, null);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyCardsResponse), TriggerType.DestroyCard);
        }

        private IEnumerator DestroyCardsResponse(PhaseChangeAction p)
        {
            // Every turn taker passes the criteria, so the card criteria alone limits choices to
            // hero cards that IsEquipment accepts. One card is destroyed per player.
            IEnumerator coroutine = base.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "heroes with equipment cards in play"), new LinqCardCriteria((Card c) => base.IsEquipment(c) && c.IsHero, "hero equipment", true, false, null, null), new int?(1), null, null, null);
            IEnumerator destroyScionCoroutine = base.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsScion, "scion", true, false, null, null), false, null);
            // Destroying itself last leaves the damage increase active until both earlier
            // destructions finish.
            IEnumerator destroySelfCoroutine = base.DestroyCard(this.Card, false, null, null, null, null, null, null);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(destroyScionCoroutine);
                yield return base.GameController.StartCoroutine(destroySelfCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(destroyScionCoroutine);
                base.GameController.ExhaustCoroutine(destroySelfCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
