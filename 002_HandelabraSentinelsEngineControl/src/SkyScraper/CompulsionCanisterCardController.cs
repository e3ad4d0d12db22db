using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// Link with no ongoing effect; all its text resolves in Play, after the link is placed next to
	/// its target.
	/// </summary>
	public class CompulsionCanisterCardController : LinkCardController
	{
		
		public CompulsionCanisterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// "When this card moves next to a target, the target deals itself 2 irreducible psychic damage. Then, that target deals 2 psychic damage to another target."
			Card nextTo = GetCardThisCardIsNextTo();
			if (nextTo != null)
			{
				// The self-damage is irreducible, so reductions on the target cannot lower the 2.
				IEnumerator coroutine = this.DealDamage(nextTo, nextTo, 2, DamageType.Psychic, true, false, false);
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// if the target is still there
				if (nextTo.IsInPlayAndHasGameText)
				{
					// The target itself is excluded, so the second 2 psychic damage
					// goes to another target.
					coroutine = this.SelectTargetAndDealDamage(nextTo, 2, DamageType.Psychic, false, true, c => (c != nextTo));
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
