/*
 * Controls the Set god card. Its Sun symbol action plays the top card of the villain deck with a
 * message. Its Elements action has Set deal 1 lightning damage to each hero target. While
 * incapacitated, at the start of its turn-taker's turns it posts a message. It then plays the top
 * card of each deck in turn order, starting from its own turn-taker.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class SetCardController : EnneadGodCharacterCardController
    {
        public SetCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The response is called with null, since no phase-change action exists here.
            AddSymbolAction(new string[] { Sun },
                () => PlayTheTopCardOfTheVillainDeckWithMessageResponse(null),
                TriggerType.PlayCard,
                TriggerType.EnneadSunEffect);

            // Hits every card that passes c.IsHero with 1 lightning.
            AddSymbolAction(new string[] { Elements }, () => DealDamage(
                this.Card,
                c => c.IsHero,
                1,
                DamageType.Lightning
            ), TriggerType.DealDamage, TriggerType.EnneadElementsEffect);
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, PlayTopCardOfEachDeckInTurnOrderResponse, TriggerType.PlayCard);
        }

        private IEnumerator PlayTopCardOfEachDeckInTurnOrderResponse(PhaseChangeAction p)
        {
            IEnumerator sendMessage = SendMessage("Set plays the top card of each deck in turn order, starting with the villain deck.");
            // The predicate accepts every controller, and this card's turn-taker is passed as the
            // start of the turn order.
            IEnumerator playTopCardsCoroutine = PlayTopCardOfEachDeckInTurnOrder(
                (TurnTakerController ttc) => true,
                this.TurnTaker
            );
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(sendMessage);
                yield return GameController.StartCoroutine(playTopCardsCoroutine);
            } else {
                GameController.ExhaustCoroutine(sendMessage);
                GameController.ExhaustCoroutine(playTopCardsCoroutine);
                yield return null;
            }
        }
    }
}
