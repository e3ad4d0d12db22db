/*
 * At the start of the villain turn, every player shuffles their trash back into their deck. The
 * villain character card then gains H - 2 HP. The shuffle runs first, and the HP gain follows only
 * after the shuffle has finished.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class SeveredLeyLineCardController : CardController
    {
        public SeveredLeyLineCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ShuffleAndGainHPResponse, new TriggerType[] { TriggerType.ShuffleTrashIntoDeck, TriggerType.GainHP });
        }

        private IEnumerator ShuffleAndGainHPResponse(PhaseChangeAction p)
        {
            // DecisionMaker is passed in for any choices the shuffle needs.
            IEnumerator shuffle = EachPlayerShufflesTheirTrashIntoTheirDeck(DecisionMaker);

            // The heal goes only to this deck's CharacterCard, not to other villain targets.
            IEnumerator gainHP = GainHP(CharacterCard, H-2);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffle);
                yield return GameController.StartCoroutine(gainHP);
            }
            else
            {
                GameController.ExhaustCoroutine(shuffle);
                GameController.ExhaustCoroutine(gainHP);
                yield return null;
            }

            yield break;
        }
    }
}
