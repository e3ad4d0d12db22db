using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	/// <summary>
	/// Drug that makes Spite end her turn with a small hit on a non-villain target.
	/// </summary>
	public class DemonsKissCardController : DrugCardController
	{
		public DemonsKissCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

        public override void AddTriggers()
        {
            //At the end of Spite's turn, she deals a non-villain target 1 infernal damage.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealInfernalDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealInfernalDamageResponse(PhaseChangeAction phaseChange)
        {
            // Deals 1 infernal damage to one selected non-villain target;
            // this can include environment targets, not just heroes.
            IEnumerator routine = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 1, DamageType.Infernal, 1, false, 1, additionalCriteria: (Card c) => !c.IsVillain, cardSource: GetCardSource());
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
