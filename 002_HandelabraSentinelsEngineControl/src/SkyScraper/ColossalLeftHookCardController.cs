using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// One-shot that switches the hero to the huge form before resolving its own effects.
	/// </summary>
	public class ColossalLeftHookCardController : SkyScraperOneShotCardController
	{
		public ColossalLeftHookCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			this.SwitchToForm = HugeCharacterCard;

		}

		/// <summary>
		/// The form switch from base.Play must finish first, so the 3 melee damage is dealt by the
		/// character in its huge form.
		/// </summary>
		public override IEnumerator Play()
		{
			// First, deal 3 melee damage to a target.
			// Then, discard a card. If you did, you may play a card.

			// deal 3 melee damage to a target.
			IEnumerator coroutine = base.Play();
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			coroutine = this.SelectTargetAndDealDamage(this.CharacterCard, 3, DamageType.Melee, false, false);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Then
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			// Discarding is optional; storedResults is the only record of whether a discard
			// happened.
			coroutine = this.SelectAndDiscardCard(this.DecisionMaker, true, null, storedResults);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// If you did discard a card..
			if (this.DidDiscardCards(storedResults))
			{
				// you may play a card
				coroutine = this.SelectAndPlayCardFromHand(this.DecisionMaker, true);
				if (UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}


	}
}
