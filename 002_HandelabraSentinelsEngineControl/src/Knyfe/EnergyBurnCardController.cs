/*
 * Deals 3 energy damage from the hero to a chosen target. If that target still has 10 or more hit
 * points afterwards, it takes 2 more energy damage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
	public class EnergyBurnCardController : CardController
	{
		public EnergyBurnCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			var storedResults = new List<DealDamageAction>(); 
			// storedResults collects the damage action so the follow-up can tell which target was
			// hit and read its hit points once the damage has resolved.
			IEnumerator coroutine = base.SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Energy, false, false, null, null, storedResults);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			var dd = storedResults.FirstOrDefault();
			if (dd != null)
			{
				// This check runs after the first hit: a target at 14 HP drops to 11 and is hit
				// again, while one at 12 drops to 9 and is not. The predicate then allows only
				// that same target.
				if (dd.Target.HitPoints >= 10)
				{
					coroutine = base.SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Energy,
						false, false, (Card c) => c == dd.Target);
					if (base.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}

			}
			yield break;
		}
	}
}
