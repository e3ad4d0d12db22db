/*
 * At the start of every turn, if the top card of that turn taker's trash is equipment or a device,
 * announces it and plays it. At the end of its own turn taker's turn, plays a drone from its own
 * trash.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class ResourceRecyclerCardController : CardController
    {
        public ResourceRecyclerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The criterion accepts every turn taker, so the check runs for whichever turn is
            // starting.
            AddStartOfTurnTrigger((TurnTaker tt) => true, (PhaseChangeAction p) => CheckAndPlayResponse(p), TriggerType.PutIntoPlay);
            
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, phaseChange => PlayADroneResponse(phaseChange), TriggerType.PutIntoPlay, null);
        }

        private IEnumerator CheckAndPlayResponse(PhaseChangeAction p)
        {
            // Only the top card is considered. The null check covers a trash with no top card, and
            // then nothing happens.
            Card card = p.ToPhase.TurnTaker.Trash.TopCard;
            if (card != null && (IsEquipment(card) || card.IsDevice))
            {
                // The message comes before the play and names this card, the card being played and
                // the owner of the trash.
                IEnumerator coroutine = SendMessage(base.Card.Title + " puts " + card.Title + " into play from " + p.ToPhase.TurnTaker.Name + "'s trash!", Priority.Medium, new Card[]
				{
					card
				}, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // The card is played from the trash of the turn taker whose turn is starting,
                // which need not be this card's own.
                coroutine = PlayCard(card, true, null, false, null, false, null);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator PlayADroneResponse(PhaseChangeAction p)
        {
            // Only drones in this card's own trash are eligible, and the count argument of 1
            // limits the play to one card.
            IEnumerator coroutine = PlayCardsFromLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsDrone, "drone", true, false, null, null), true, true, new int?(1));
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
