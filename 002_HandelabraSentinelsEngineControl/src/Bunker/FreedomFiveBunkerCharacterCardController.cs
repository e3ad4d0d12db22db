/*
 * Defines a hero character card whose power reveals and plays Modes across hero decks and then
 * lets a different hero play their top card. It also has three incapacitated abilities: a hero
 * draw, a one-card damage reduction, and an environment target dealing damage. Each ability makes
 * a selection, keeps it in a stored-results list, and acts only when that list holds a selected
 * card. Every step is either yielded as a coroutine or exhausted in place, depending on
 * UseUnityCoroutines, so each follow-up sees the finished selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class FreedomFiveBunkerCharacterCardController : HeroCharacterCardController
	{
		public FreedomFiveBunkerCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		/// <summary>
		/// The index picks the ability, 0 to 2; any other index yields null and does nothing.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					{
						IEnumerator draw = SelectHeroToDrawCard(DecisionMaker);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(draw);
						}
						else
						{
							base.GameController.ExhaustCoroutine(draw);
						}
						break;
					}
				case 1:
					{
						/*
						 * Reduce damage dealt to one hero character by 1 until the start of your turn.
						 */
						List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
						// Only hero character cards still in the game are offered; incapacitated
						// or out-of-game ones are filtered out.
						IEnumerator selectAndReduceDamage = SelectCard(DecisionMaker, SelectionType.ReduceDamageTaken, new LinqCardCriteria((Card c) => !c.IsIncapacitatedOrOutOfGame && c.IsHeroCharacterCard, "hero character", useCardsSuffix: true), storedResults);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(selectAndReduceDamage);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(selectAndReduceDamage);
                        }
						SelectCardDecision selectedCard = storedResults.FirstOrDefault();
                        // With no selection, no status effect is created.
                        if (selectedCard != null && selectedCard.SelectedCard != null)
                        {
							// The effect is bound to the one selected card and lasts until the
							// start of this hero's next turn, so it covers the other players'
							// turns in between.
							ReduceDamageStatusEffect reduceDamageStatusEffect = new ReduceDamageStatusEffect(1);
                            reduceDamageStatusEffect.TargetCriteria.IsSpecificCard = selectedCard.SelectedCard;
                            reduceDamageStatusEffect.UntilStartOfNextTurn(base.TurnTaker);
                            selectAndReduceDamage = AddStatusEffect(reduceDamageStatusEffect, true);
							if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(selectAndReduceDamage);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(selectAndReduceDamage);
                            }
						}
						break;
					}
				case 2:
					{
						/*
						 * Select an environment target. It deals a target 2 fire damage
						 */
						List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
						// The chosen environment card becomes the damage source, so only
						// environment cards that are in play and are targets qualify.
						IEnumerator selectResponse = SelectCard(DecisionMaker, SelectionType.CardToDealDamage, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsTarget && c.IsEnvironment, "environment target", false), storedResults);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(selectResponse);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(selectResponse);
                        }
						SelectCardDecision scd = storedResults.FirstOrDefault();
						if(scd != null && scd.SelectedCard != null)
						{
							// The selected environment card picks a target and deals it 2 fire
							// damage; an empty selection skips this step.
							selectResponse = SelectTargetAndDealDamage(scd.SelectedCard, 2, DamageType.Fire);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(selectResponse);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(selectResponse);
                            }
                        }
						break;
					}
				default:
					{
						yield return null;
						break;
					}
			}
			yield break;
		}

		/// <summary>
		/// First reveals the top card of each hero deck whose owner is still in the game, plays
		/// revealed cards that match the Mode criteria, and puts the non-matching ones back. Then
		/// another hero may play the top card of their deck.
		/// </summary>
		public override IEnumerator UsePower(int index = 0)
		{
			/*
			 * Reveal the top card of each hero deck. Put 1 revealed mode into play
			 * and replace the cards that do not match.
			 */
			IEnumerator e = RevealTopCardOfEachDeck_PlaySome_ReplaceNonMatching(DecisionMaker, new LinqCardCriteria((Card c) => c.IsMode, "mode"), 
				1, 1, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame, "hero"));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
			}
			//Another hero may play the top card of their deck
			List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
			// The filter excludes this hero's own turn taker, so the extra play always goes to a
			// different hero.
			e = SelectTurnTaker(DecisionMaker, SelectionType.PlayTopCard, storedResults, true, false, (TurnTaker tt) => tt != this.TurnTaker && tt.IsHero);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
			}
			SelectTurnTakerDecision selectTurnTaker = storedResults.FirstOrDefault();
			if (selectTurnTaker != null && selectTurnTaker.SelectedTurnTaker != null)
			{
				// The selected turn taker's controller is used, so the card comes from that hero's
				// deck.
				e = base.PlayTopCardOfDeck(FindTurnTakerController(selectTurnTaker.SelectedTurnTaker));
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(e);
				}
				else
				{
					base.GameController.ExhaustCoroutine(e);
				}
			}
			yield break;
		}
	}
}
