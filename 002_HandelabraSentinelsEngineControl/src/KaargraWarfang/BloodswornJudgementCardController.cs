/*
 * Play effect that makes each player destroy one of their equipment or ongoing cards, then reveals
 * the top title card and places it beneath the villain target with the highest HP. If no villain
 * target is found, a message is shown and the title goes to this turn taker's trash. If the
 * Colosseum's before-move trigger is active, that trigger sends it back into the title deck.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class BloodswornJudgementCardController : BloodswornCardController
    {
        public BloodswornJudgementCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowVillainTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            // The turn taker criteria accepts every turn taker, the card criteria limits the
            // choice to equipment or ongoing cards, and the count 1 means one card per player.
            IEnumerator e = EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker h) => true, "heroes with ongoing or equipment cards in play"), new LinqCardCriteria((Card c) => (IsEquipment(c) || c.IsOngoing), "equipment or ongoing", true, false, null, null), new int?(1), null, null, null);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
            }

            List<Card> revealed = new List<Card>();  

            e = RevealCards(this.TitleDeck, 1, revealed, false, RevealedCardDisplay.Message, null);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
            }

            // RevealCards puts a card in revealed only if the title deck had one, so an empty
            // title deck ends the play after the destruction step.
            if (revealed.Count() > 0)
            {
                Card titleCard = revealed.First();
                List<Card> storedResults = new List<Card>();
                e = base.FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillain, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                }
                if (DidFindCard(storedResults))
                {
                    Card villain = storedResults.First();
                    // The villain's BelowLocation is passed as the play location so the title
                    // lands beneath that target; the coroutine is only built here.
                    e = PlayCard(titleCard, true, null, false, villain.BelowLocation);
                }
                else
                {
                    e = SendMessage("There are no villain targets in play to put " + titleCard.Title + " under, so it will be discarded.", Priority.Medium, new Card[] { titleCard });
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(e);
                    }
                    e = MoveCard(titleCard, TurnTaker.Trash);
                }
  
                // Runs whichever coroutine the branch above left in e: either the play beneath the
                // villain or the move to the trash.
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                }
            }
        }
    }
}
