/*
 * At the start of its owner's turn, this card destroys every equipment card not already under it
 * and diverts each destroyed one to its under location. It then deals each hero sonic damage equal
 * to the cards under and below it. When the card is destroyed, hero-owned cards under it go back
 * to their owners' hands.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
    public class PterodactylThiefCardController : CardController
    {
        public PterodactylThiefCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows how many cards are under this card, which is part of the damage count.
            SpecialStringMaker.ShowNumberOfCardsUnderCard(base.Card);
        }

        public override void AddTriggers()
        {
            TriggerType[] triggerTypes = { TriggerType.DestroyCard, TriggerType.DealDamage };
            // {TheDinosaurs}' start of turn: Destroy all equipment cards. X is the number of cards destroyed. This card deals each hero X sonic damage.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyAllEquipmentCardsResponse, triggerTypes);
            //When this card is destroyed, put all cards under it into their owners' hands.
            AddTrigger((DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card == Card, DestroyThisCardResponse, TriggerType.Other, TriggerTiming.Before);
        }

        private IEnumerator DestroyAllEquipmentCardsResponse(PhaseChangeAction phaseChange)
        {
            // This only creates the coroutine, and nothing is destroyed until it is started below.
            // That is why the trigger added on the next lines still catches every one of these
            // destructions.
            IEnumerator coroutine = base.DestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => IsEquipment(c) && !(c.Location == Card.UnderLocation)), false, null, null, null);
            //Keep track of equipment that would be destroyed
            TriggerType triggerTypes = TriggerType.MoveCard;
            // This temporary before-destruction trigger matches any equipment destroyed while it
            // exists, not only the cards from this call.
            var triggerE = base.AddTrigger((DestroyCardAction dca) => IsEquipment(dca.CardToDestroy.Card), PutUnderThisCardResponse, triggerTypes, TriggerTiming.Before);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // The trigger is removed as soon as the destruction finishes, so equipment destroyed
            // later goes to its normal destination.
            base.GameController.RemoveTrigger(triggerE);

            // The count includes cards collected on earlier turns. For example, 2 cards already
            // under, 3 diverted now and none below gives 5 sonic damage to each hero card hit.
            int damageNum = (this.Card.UnderLocation.Cards.Count() + this.Card.BelowLocation.Cards.Count());
            coroutine = DealDamage(Card, (Card c) => c.IsHero, damageNum, DamageType.Sonic);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator DestroyThisCardResponse(DestroyCardAction destroyCard)
        {
            // ToList copies the matches first because moving cards changes UnderLocation during
            // the loop. Cards not owned by a hero stay under it.
            foreach (Card CardToMove in Card.UnderLocation.Cards.Where((Card c) => c.Owner.IsHero).ToList())
            {
                IEnumerator coroutine = base.MoveCard(CardToMove, CardToMove.Owner.ToHero().Hand, false, false, false, true, false, null, null, null, false, false, false);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            yield break;
        }

        private IEnumerator PutUnderThisCardResponse(DestroyCardAction destroyCard)
        {
            // Only the destination of the destroyed card is changed; the destruction itself still
            // goes ahead.
            destroyCard.SetPostDestroyDestination(Card.UnderLocation, false);
            yield return null;
        }

    }
}
