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
            // Deals 1 infernal damage to non-villain targets selected through the shared helper;
            // this can include environment targets, not just heroes.
            IEnumerator rountine = DealDamage(CharacterCard, (Card c) => !c.IsVillain, 1, DamageType.Infernal);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(rountine);
            }
            else
            {
                GameController.ExhaustCoroutine(rountine);
                yield return null;
            }
            yield break;
        }
    }
}
