/*
 * Applies two status effects when the card is played, both lasting until the start of this turn
 * taker's next turn. The first stops the environment from playing cards, and the second prevents
 * the environment's play-card phase. Each effect is added through AddStatusEffect and finishes
 * before the next step starts.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class AdhesiveFoamGrenadeCardController : CardController
	{
		public AdhesiveFoamGrenadeCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}
		
		public override IEnumerator Play()
		{
			//environment cannot play cards
			var cannotPlayCardsE = new CannotPlayCardsStatusEffect();
			cannotPlayCardsE.TurnTakerCriteria.IsEnvironment = true;
			cannotPlayCardsE.UntilStartOfNextTurn(this.TurnTaker);
			var applyE = AddStatusEffect(cannotPlayCardsE);
			// Under Unity the coroutine is yielded; otherwise it runs to completion at once and a
			// single null is yielded.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(applyE);
			}
			else
			{
				GameController.ExhaustCoroutine(applyE);
				yield return null;
			}
			
			
			//environment skips play phase
			var skipPlayPhaseE = new PreventPhaseActionStatusEffect();
			skipPlayPhaseE.ToTurnPhaseCriteria.Phase = Phase.PlayCard;
			// The second effect names the environment turn taker found at play time, while the
			// first matches on the IsEnvironment criterion.
			skipPlayPhaseE.ToTurnPhaseCriteria.TurnTaker = GameController.FindEnvironmentTurnTakerController().TurnTaker;
			skipPlayPhaseE.UntilStartOfNextTurn(TurnTaker);
			applyE = AddStatusEffect(skipPlayPhaseE);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(applyE);
			}
			else
			{
				GameController.ExhaustCoroutine(applyE);
				yield return null;
			}
			
			
			yield return null;
		}
	}
}
