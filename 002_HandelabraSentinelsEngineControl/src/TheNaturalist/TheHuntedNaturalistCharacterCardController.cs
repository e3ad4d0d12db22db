/*
 * Defines a character card for the Naturalist with a form-choosing power and three incapacitated
 * abilities. The constructor registers special strings: one lists which of the three forms can
 * currently activate, and another shows the environment target with the highest hit points, but
 * only once the card is flipped. The power asks for a form, grants it through a status effect
 * lasting until the end of the hero's next turn, and then offers a draw or a play. Incapacitated
 * ability 2 has the environment target with the most hit points strike every non-hero target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class TheHuntedNaturalistCharacterCardController : HeroCharacterCardController
	{
		public TheHuntedNaturalistCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// This is built as a delegate, so the text is recomputed each time it is shown and
			// reflects whichever forms can activate at that moment.
			Func<string> getCurrentForms = () =>
			{
				var forms = new List<string>();
				if (CanActivateEffect(this.TurnTakerController, "{gazelle}")) forms.Add("{gazelle}");
				if (CanActivateEffect(this.TurnTakerController, "{rhinoceros}")) forms.Add("{rhinoceros}");
				if (CanActivateEffect(this.TurnTakerController, "{crocodile}")) forms.Add("{crocodile}");

				// With gazelle and crocodile active, the text gives the hero's name, then "current
				// forms: " and the two forms in gazelle, rhinoceros, crocodile order; with none
				// active, it says no form cards are in play.
				return (forms.Count() <= 0) ? TurnTaker.Name + " does not have any form cards in play." : TurnTaker.Name + "'s current " + forms.Count().ToString_SingularOrPlural("form", "forms") + ": " + forms.ToCommaList();
			};
			this.SpecialStringMaker.ShowSpecialString(getCurrentForms);
			var environmentTargetString = this.SpecialStringMaker.ShowEnvironmentTargetWithHighestHP();
			// The condition hides this string while the card is unflipped, and
			// ShowWhileIncapacitated keeps it visible once the hero is incapacitated, which is
			// when ability 2 picks that same kind of target.
			environmentTargetString.Condition = () => this.Card.IsFlipped;
			environmentTargetString.ShowWhileIncapacitated = true;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			var forms = new List<string>()
			{
				"{crocodile}",
				"{gazelle}",
				"{rhinoceros}"
			};
			var storedResults = new List<SelectWordDecision>();
			IEnumerator coroutine = base.SelectWord(base.DecisionMaker, forms, SelectionType.NaturalistForm, storedResults, false);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// If no word was selected, no form is granted, but the draw-or-play below still
			// happens.
			string selectedForm = base.GetSelectedWord(storedResults);
			if (selectedForm != null)
			{
				// The effect activates the chosen form for this hero and expires at the end of its
				// next turn, so it covers the rest of this turn and all of the next.
				var formEffect = new ActivateEffectStatusEffect(TurnTaker, selectedForm);
				formEffect.UntilEndOfNextTurn(TurnTaker);
				coroutine = base.AddStatusEffect(formEffect);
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

			// This runs after the form effect is added, so a card played here already sees the new
			// form.
			coroutine = base.DrawACardOrPlayACard(base.DecisionMaker, false);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Index 0 has a hero draw, index 1 has a hero play a card, and index 2 makes an
			// environment target deal damage; other indices do nothing.
			switch (index)
			{
				case 0:
					{
						IEnumerator coroutine = SelectHeroToDrawCard(DecisionMaker, false, true, false, null, null, null);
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
					break;
				case 1:
					{
						IEnumerator coroutine = base.SelectHeroToPlayCard(base.DecisionMaker, false, true, false,
							null, null, null, false, true);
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
					break;
				case 2:
					// Checks first for an environment target in play with game text; if there is
					// none, a message explains why nothing happens.
					if (this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsEnvironment && c.IsTarget).Count() > 0)
					{
						// Describes the planned 2 melee damage with no source or target filled in,
						// and is handed to the lookup together with the damage that will follow.
						var dealDamageInfo = new List<DealDamageAction>()
						{
							new DealDamageAction(GetCardSource(), null, null, 2, DamageType.Melee)
						};

						var storedResults = new List<Card>();
						IEnumerator coroutine = base.FindTargetWithHighestHitPoints(1, (Card c) => c.IsEnvironment, storedResults, dealDamageInfo);
						if (base.UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						Card card = storedResults.FirstOrDefault();
						// A null result from the lookup skips the damage.
						if (card != null)
						{
							// The chosen environment card is the damage source, and every target
							// that is not a hero is hit, including other environment and villain
							// targets.
							coroutine = base.DealDamage(card, (Card c) => !c.IsHero, 2, DamageType.Melee);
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
					else {
						IEnumerator coroutine = base.SendMessage("There are no environment targets in play to deal damage.", Priority.High);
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
					break;
			}
			yield break;
		}
	}
}
