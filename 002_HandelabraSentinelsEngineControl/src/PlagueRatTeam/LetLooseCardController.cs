using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	/// <summary>
	/// Card controller: destroys the strongest Handler, then hits heroes harder the fewer Handlers
	/// remain.
	/// </summary>
	public class LetLooseCardController : CardController
	{
		public LetLooseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		
		public override IEnumerator Play()
		{
			// If there is at least one Handler card in play...
			if (FindCardsWhere((Card c) => c.IsHandler && c.IsInPlayAndHasGameText).Count() > 0)
			{
				// ... destroy the handler target with the highest HP.
				List<Card> storedResults = new List<Card>();
				IEnumerator coroutine = this.FindTargetWithHighestHitPoints(1, (Card c) => c.IsHandler, storedResults);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				if (storedResults.FirstOrDefault() != null)
				{
					Card target = storedResults.FirstOrDefault();
					coroutine = this.DestroyCard(target);
					if (this.UseUnityCoroutines)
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

			// Counted after the destruction. For example, with 3 Handlers at start, 1 is destroyed
			// and 2 remain, so 5 - 2 = 3 damage; with none, the hit is 5.
			int power = 5 - this.FindCardsWhere((Card c) => c.IsHandler && c.IsInPlayAndHasGameText).Count();

			// Plague Rat deals the hero target with the highest HP 5 minus X melee damage,
			// where X is the number of Handler cards in play.
			IEnumerator meleeDamage = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 
				power, DamageType.Melee, false, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(meleeDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(meleeDamage);
				yield return null;
			}
			yield break;
		}
	}
}
