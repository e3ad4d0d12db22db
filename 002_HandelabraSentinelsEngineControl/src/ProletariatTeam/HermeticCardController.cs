using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	/// <summary>
	/// Team member that takes damage from hero targets at the end of its turn instead of dealing
	/// it.
	/// </summary>
	public class HermeticCardController : CardController
	{

		public HermeticCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			//At the end of this turn, each hero target deals this card 1 Infernal damage.
			//Scholar Hero Variant: then each hero character card deals this card 1 Toxic damage. (SCHOLAR HERO)
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageToSelfResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealDamageToSelfResponse(PhaseChangeAction phaseChange)
		{
			// Every hero target in play becomes a damage source against this card, one hit of 1
			// each.
			var targetCoroutine = DealDamageToSelf((Card c) => c.IsHero && c.IsTarget, 1, DamageType.Infernal);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(targetCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(targetCoroutine);
				yield return null;
			}

			// The toxic round runs only after all infernal hits resolve; if the card is destroyed
			// by the first round the second has nothing to hit.
			if (IsHeroActiveInThisGame("TheScholarCharacter"))
			{
				targetCoroutine = DealDamageToSelf((Card c) => c.IsHero && c.IsCharacter, 1, DamageType.Toxic);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(targetCoroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(targetCoroutine);
					yield return null;
				}
			}
		}
	}
}
