/*
 * Controls the Nuit god card. Its Sun symbol action has Nuit regain 2 HP. While the card is not
 * flipped, a side trigger reduces damage to other villain cards by 1, but only while Nuit's card
 * is a target. While incapacitated, at the start of its turn-taker's turns it posts a message and
 * shuffles the environment trash into the environment deck.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class NuitCardController : EnneadGodCharacterCardController
    {
        public NuitCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            AddSymbolAction(new string[] { Sun }, () => GainHP(
                this.Card,
                2
            ), TriggerType.GainHP, TriggerType.EnneadSunEffect);
        }

        public override void AddSideTriggers()
        {
            // The reduction trigger is added only on the unflipped side.
            if (!Card.IsFlipped)
            {
                // Excludes Nuit itself; for example, 3 damage to another villain becomes 2 while
                // Nuit is a target.
                AddSideTrigger(AddReduceDamageTrigger((Card c) => c.IsVillain && c != Card && Card.IsTarget, 1));
            }
            // Calls the base version after adding its own trigger, so the base side triggers are
            // still registered.
            base.AddSideTriggers();
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, ShuffleTrashIntoDeckWithMessageResponse, TriggerType.ShuffleTrashIntoDeck);
        }

        private IEnumerator ShuffleTrashIntoDeckWithMessageResponse(PhaseChangeAction p)
        {
            IEnumerator sendMessage = SendMessage("Nuit shuffles the environment trash into the environment deck.");
            // The environment turn-taker is looked up through the GameController.
            IEnumerator shuffleCoroutine = ShuffleTrashIntoDeck(GameController.FindEnvironmentTurnTakerController().TurnTaker);
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(sendMessage);
                yield return GameController.StartCoroutine(shuffleCoroutine);
            } else {
                GameController.ExhaustCoroutine(sendMessage);
                GameController.ExhaustCoroutine(shuffleCoroutine);
                yield return null;
            }
        }
    }
}
