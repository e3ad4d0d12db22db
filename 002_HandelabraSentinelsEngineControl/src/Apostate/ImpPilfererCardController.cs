/*
 * Card that, at the end of its owner's turn, destroys hero equipment or ongoing cards, one for
 * each copy of itself in play with game text. The end-of-turn trigger calls
 * DestroyEquipmentCardsResponse, which first checks that any such card exists. If none does, it
 * sends a low-priority message and writes a debug log instead of asking for a selection.
 */
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class ImpPilfererCardController : CardController
    {
        public ImpPilfererCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
            //show the number of these cards in play
            this.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((c) => c.Identifier == this.Card.Identifier, "Imp Pilferer", true));
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyEquipmentCardsResponse, TriggerType.DestroyCard);
        }

        private IEnumerator DestroyEquipmentCardsResponse(PhaseChangeAction phaseChange)
        {
            // This check uses the same hero, equipment-or-ongoing test as the selection criteria
            // below, so the message branch runs only when the selection would have nothing to
            // offer.
            if (GameController.FindCardsWhere((Card c) => c.IsInPlay && c.IsHero && (IsEquipment(c) || c.IsOngoing), true).Any())
            {
                // Each copy has its own trigger and recounts here, so with two copies in play each
                // copy's response asks for 2 destructions at the end of the turn.
                int numberOfPilferers = GameController.FindCardsWhere((Card c) => c.Identifier == this.Card.Identifier && c.IsInPlayAndHasGameText, true).Count();

                IEnumerator destroyEO = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (IsEquipment(c) || c.IsOngoing), "hero ongoing or equipment", true), numberOfPilferers);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyEO);
                } else
                {
                    base.GameController.ExhaustCoroutine(destroyEO);
                }
            } 
            else
            {
                IEnumerator message = this.GameController.SendMessageAction("There are no hero equipment or ongoing cards in play for Imp Pilferer to destroy.", Priority.Low, this.GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(message);
                } else
                {
                    base.GameController.ExhaustCoroutine(message);
                }

                Log.Debug("There are no hero equipment or ongoing cards in play for Imp Pilferer to destroy.");
            }
            yield break;
        }

    }
}
