/*
 * At the end of its owner's turn, heals the character card by 1 plus the number of drones in play.
 * Healing is skipped while the character card is out of play or has no game text. Playing the card
 * does nothing by itself.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class S85RepairDroneCardController : CardController
    {
        public S85RepairDroneCardController(Model.Card card, TurnTakerController turnTakerController)
                : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of Omnitron's turn, Omnitron regains 1 HP plus 1 for every drone in play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, RepairResponse, Model.TriggerType.GainHP);
        }

        public override System.Collections.IEnumerator Play()
        {
            yield return null;
        }

        private System.Collections.IEnumerator RepairResponse(PhaseChangeAction phaseChange)
        {
            if (CharacterCard.IsInPlayAndHasGameText)
            {
                IEnumerator gainHp;
                // The amount is given as a lambda, so the drone count is read when the HP gain is
                // carried out rather than when it is set up. Example: three drones in play heal 3
                // + 1 = 4.
                gainHp = GainHP(CharacterCard, () => GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsDrone, true).Count() + 1);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(gainHp);
                }
                else
                {
                    GameController.ExhaustCoroutine(gainHp);
                    yield return null;
                }
            }
        }
    }
}
