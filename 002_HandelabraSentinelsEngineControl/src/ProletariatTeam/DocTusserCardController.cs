using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	/// <summary>
	/// Team member that attacks the second-lowest-HP hero and may then heal itself.
	/// </summary>
	public class DocTusserCardController : CardController
	{

		public DocTusserCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowHeroTargetWithLowestHP(2, 1);
		}

		public override void AddTriggers()
		{
			//At the end of this turn, this card deals the hero with the second lowest HP 1 Projectile damage.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageAndGainHPResponse, TriggerType.DealDamage);
		}

		//(CHRONO HERO) If Chrono-Ranger is active, this card then regains 3 HP.
		private IEnumerator DealDamageAndGainHPResponse(PhaseChangeAction phaseChange)
		{
			// The 2 picks the second lowest; with a single hero target there is no second lowest
			// to hit.
			var targetCoroutine = DealDamageToLowestHP(Card, 2, (Card c) => c.IsHero, 1, DamageType.Projectile);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(targetCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(targetCoroutine);
				yield return null;
			}

			// Healing comes after the attack, so the 3 HP is regained even if the attack was
			// prevented.
			if (IsHeroActiveInThisGame("ChronoRangerCharacter"))
			{
				targetCoroutine = GainHP(Card, 3);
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
