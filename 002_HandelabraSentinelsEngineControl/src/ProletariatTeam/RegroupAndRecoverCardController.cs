/*
 * When played, destroys every Clone card and heals the character card 3 HP for each Clone actually
 * destroyed. It then plays the top card of this deck whether or not anything was destroyed.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	public class RegroupAndRecoverCardController : CardController
	{

		public RegroupAndRecoverCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			var storedResults = new List<DestroyCardAction>();
			IEnumerator coroutine = DestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsClone, "clone", true), true, storedResults);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Only cards that the stored results report as destroyed are counted, not every Clone
			// that matched, so a Clone that survives adds no HP. For example, two destroyed Clones
			// give 6 HP.
			var destroyed = GetDestroyedCards(storedResults);
			int destroyedCount = destroyed.Count();
			// When nothing was destroyed, the heal is skipped entirely.
			if (destroyedCount > 0)
			{
				coroutine = GainHP(CharacterCard, 3 * destroyedCount);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			coroutine = PlayTopCardOfDeck(TurnTakerController, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}
	}
}
