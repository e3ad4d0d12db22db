/*
 * Hero character card for the Naturalist: it shows the active forms and where the player's form
 * cards are, and its power searches for a form card. It also offers three incapacitated abilities.
 * GetActivatedForms builds the same list as the message in NaturalistCardController, in the same
 * order.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class TheNaturalistCharacterCardController : HeroCharacterCardController
	{
		public TheNaturalistCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			Func<string> getFormsMessage = delegate()
			{
				// Recomputed each time the string is shown, so it follows forms as they enter and
				// leave play.
				IEnumerable<string> activatedForms = GetActivatedForms();
				int formCount = activatedForms.Count();

				if (formCount > 0)
				{
					return string.Concat(new object [] {
						TurnTaker.Name, "'s current ", formCount.ToString_SingularOrPlural("form", "forms"), ": ",
						activatedForms.ToCommaList() });
				}
				else
				{
					return string.Concat(TurnTaker.Name, " does not have any form cards in play.");
				}
			};
			base.SpecialStringMaker.ShowSpecialString(getFormsMessage, null, null);
			// Only form cards owned by this hero's turn taker are located.
			base.SpecialStringMaker.ShowLocationOfCards(new LinqCardCriteria((Card c) => c.Owner == base.TurnTaker && c.IsForm), false, null, null, false);
		}

		public override IEnumerator UsePower(int index = 0) {
			// The search criteria tests only IsForm; ownership is not part of the filter.
			IEnumerator coroutine = base.SearchForCards(DecisionMaker, true, true, new int?(1), 1, new LinqCardCriteria((Card c) => c.IsForm, "form"), true, false, false, false, null, false, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Index 0 lets a hero use a power, 1 destroys an ongoing card and 2 grants immunity; any
		/// other index matches no case and does nothing.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
				{
					IEnumerator coroutine = base.SelectHeroToUsePower(DecisionMaker, false, true, false, null, null, true, true);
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
				break;
				case 1:
				{
					IEnumerator coroutine = base.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), false, null);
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
				break;
				case 2:
				{
					// Hero targets become immune to damage from environment cards that are also
					// targets, until the start of this hero's next turn; environment cards that
					// are not targets are not covered.
					ImmuneToDamageStatusEffect immuneEffect = new ImmuneToDamageStatusEffect();
					immuneEffect.TargetCriteria.IsHero = new bool?(true);
					immuneEffect.SourceCriteria.IsEnvironment = new bool?(true);
					immuneEffect.SourceCriteria.IsTarget = new bool?(true);
					immuneEffect.UntilStartOfNextTurn(TurnTaker);
					IEnumerator coroutine = AddStatusEffect(immuneEffect, true);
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
				break;
			}
			yield break;
		}

		/// <summary>
		/// Checks gazelle, rhinoceros and crocodile in that order and builds a new list on each
		/// call; an empty list means no form is active.
		/// </summary>
		public IEnumerable<string> GetActivatedForms()
		{
			List<string> displayStrings = new List<string>();

			if (CanActivateEffect(TurnTakerController, NaturalistCardController.GAZELLE))
			{
				displayStrings.Add(NaturalistCardController.GAZELLE);
			}
			if (CanActivateEffect(TurnTakerController, NaturalistCardController.RHINOCEROS))
			{
				displayStrings.Add(NaturalistCardController.RHINOCEROS);
			}
			if (CanActivateEffect(TurnTakerController, NaturalistCardController.CROCODILE))
			{
				displayStrings.Add(NaturalistCardController.CROCODILE);
			}

			return displayStrings;
		}
	}
}
