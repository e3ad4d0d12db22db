/*
 * Base class for mode cards that each grant one extra action in a phase chosen by the subclass.
 * Playing one destroys every other mode card and then adds the extra action for the current turn.
 * A trigger adds it on later turns, and at each start of its owner's turn
 * YouMayDestroyThisCardResponse runs.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class ModeCardController : CardController
    {
        /// <summary>
        /// Must be set in the subclass constructor. AddTriggers and Play both read it, so a
        /// subclass that leaves it unset gets the enum's default value.
        /// </summary>
        protected Phase PhaseToIncrease;

        public ModeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, YouMayDestroyThisCardResponse, TriggerType.DestroyCard);
            AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == TurnTaker, PhaseToIncrease, 1);
        }

        public override IEnumerator Play()
        {
            // Excludes this card, so playing a mode destroys the other modes but not itself.
            IEnumerator destroy = DestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsMode && c != Card));
            IEnumerator increase = AddAdditionalPhaseActionPlay(PhaseToIncrease, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroy);
                yield return GameController.StartCoroutine(increase);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
                GameController.ExhaustCoroutine(increase);
                yield return null;
            }
        }
    }
}
