/*
 * Cancels the first damage each turn that would deal more than 0 to this deck's character card,
 * and remembers that it has done so in a per-turn card property named by FirstTimeDamage. The
 * trigger checks that property before firing, and the response sets it. The special string reports
 * whether the cancellation is used up. It is shown only while this card is in play with game text.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class AutoArmorCasterCardController : CardController
    {
        public AutoArmorCasterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialString specialString = SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(FirstTimeDamage), () => Card.Title + " will no longer prevent damage this turn.", () => Card.Title + " has not yet prevented damage this turn.");
            specialString.Condition = () => Card.IsInPlayAndHasGameText;
            specialString.RelatedCards = () => new[] { CharacterCard };
        }

        private const string FirstTimeDamage = "FirstTimeDamage";

        public override void AddTriggers()
        {
            //The first time the villain character would be dealt damage each turn, cancel that damage.
            AddTrigger((DealDamageAction dd) => dd.Amount > 0 && dd.Target == CharacterCard && !HasBeenSetToTrueThisTurn(FirstTimeDamage), CancelAndTrackResponse, TriggerType.WouldBeDealtDamage, TriggerTiming.Before);
        }

        /// <summary>
        /// The flag is set before the damage is cancelled. A second hit in the same turn then fails
        /// the trigger's HasBeenSetToTrueThisTurn check and goes through.
        /// </summary>
        private IEnumerator CancelAndTrackResponse(DealDamageAction dd)
        {
            SetCardPropertyToTrueIfRealAction(FirstTimeDamage);
            IEnumerator coroutine = CancelAction(dd, showOutput:true);
            // Unity runs the coroutine through StartCoroutine; otherwise it is exhausted inline
            // and a single null is yielded.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
