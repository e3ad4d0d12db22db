/*
 * Reduces the first damage Spite's character card would take each turn by H - 2. A per-turn card
 * property is shared by Play, the trigger criteria and the response to mark the reduction as used.
 * The special string reports that same property while the card is in play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	public class PL602CompoundOmicronCardController : DrugCardController
	{
        /// <summary>
        /// Key of the per-turn property. It is read through HasBeenSetToTrueThisTurn, so it counts
        /// as unset again on each new turn.
        /// </summary>
        public const string FirstTimeWouldBeDealtDamage = "FirstTimeWouldBeDealtDamage";

        private ITrigger _reduceTrigger;

        public PL602CompoundOmicronCardController (Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            // The status text only shows while the card is in play with game text.
            SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(FirstTimeWouldBeDealtDamage)
                , () => Card.Title + " has already reduced damage this turn."
                , () => Card.Title + " has not yet reduced damage this turn.").Condition = () => Card.IsInPlayAndHasGameText;
        }

        /// <summary>
        /// If Spite was already damaged this turn before this card entered play, the property is
        /// set here. That way the reduction waits until next turn rather than applying to a second
        /// hit.
        /// </summary>
        public override IEnumerator Play()
        {
            //Mark as used if Spite has already been dealt damage this turn
            if (HasBeenDealtDamageThisTurn(CharacterCard))
                SetCardPropertyToTrueIfRealAction(FirstTimeWouldBeDealtDamage);

            yield return null;
        }

        public override void AddTriggers()
        {
            //The first time Spite is damaged each turn, reduce that damage by H - 2.
            _reduceTrigger = AddReduceDamageTrigger((DealDamageAction dd) => !HasBeenSetToTrueThisTurn(FirstTimeWouldBeDealtDamage) && dd.CanDealDamage, ReduceDamageResponse, (Card c) => c == CharacterCard, oncePerTurn: true);
        }

        private IEnumerator ReduceDamageResponse(DealDamageAction dd)
        {
            // The property is set before the reduction, so any further damage in the same turn
            // fails the trigger criteria. With H = 4, the first hit is reduced by 2.
            SetCardPropertyToTrueIfRealAction(FirstTimeWouldBeDealtDamage);
            IEnumerator routine = ReduceDamage(dd, H - 2, _reduceTrigger);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }
    }
}
