/*
 * Deals 2 melee damage from the hero's character card to selected targets. Then, if the gazelle
 * form is active and its effect is chosen, it destroys ongoing cards.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class CraftyAssaultCardController : NaturalistCardController
	{
		public CraftyAssaultCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// The damage comes first and happens whether or not any form is active.
			IEnumerator coroutine = SelectTargetsAndDealDamage(CharacterCard, 2, DamageType.Melee, 3,
				false, 0);

			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			if (IsGazelle)
			{
				List<bool> storedResults = new List<bool>();
				coroutine = ShouldActivateEffect(GAZELLE, storedResults);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				if (IsTrue(storedResults))
				{
					Func<bool> destroyConditional = () => !IsGazelle;

					// Up to two ongoing cards, with none required; any remaining choices are
					// cancelled as soon as the gazelle form stops being active.
					coroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"),
						numberOfCards: 2, optional: false, requiredDecisions: 0,
						cancelDecisionsIfTrue: destroyConditional);

					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
			yield break;
		}
	}
}
