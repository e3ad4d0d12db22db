/*
 * At the start of the villain turn, each player may destroy one of their equipment cards. Then
 * each hero target deals itself lightning damage equal to {H} minus the number of equipment cards
 * destroyed this turn. The destruction step runs first, so its results are already in the journal
 * when the damage amount is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class SuspiciousMalfunctionCardController : CardController
    {
        public SuspiciousMalfunctionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == TurnTaker, DestroyCardsAndDealDamage, new TriggerType[] { TriggerType.DestroyCard, TriggerType.DealDamage });
        }

        private IEnumerator DestroyCardsAndDealDamage(PhaseChangeAction p)
        {
            //Each player may destroy an equipment card.
            IEnumerator coroutine = base.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria(), new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"), null, new int?(0), new int?(0));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // The amount is a function, so the journal is read when the damage is worked out. It
            // counts every equipment destruction logged this turn, not only those from the step
            // above. Example: with H = 4 and two equipment cards destroyed this turn, each hero
            // target deals itself 2.
            Func<Card, int?> actionInformation = (Card c) => new int?(H - Journal.DestroyCardEntriesThisTurn().Where(en => IsEquipment(en.Card)).Count());
            //Each hero target deals itself {H} lightning damage, reduced by the number of equipment cards destroyed this turn.
            coroutine = DealDamageToSelf((Card c) => c.IsHero, actionInformation, DamageType.Lightning);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
