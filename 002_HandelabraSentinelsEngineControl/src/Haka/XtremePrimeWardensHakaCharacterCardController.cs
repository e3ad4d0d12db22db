/*
 * Gives the hero a power that takes damage on behalf of another hero character, plus three
 * incapacitated options. UsePower asks the player to pick a hero character card in play. It then
 * either adds a redirect status effect toward this card or, if this card itself was picked, only
 * posts a message. Every status effect built here lasts until the start of this turn taker's next
 * turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class XtremePrimeWardensHakaCharacterCardController : HeroCharacterCardController
	{
		public XtremePrimeWardensHakaCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Redirect damage from one hero to the XtremePrimeWardensHakaCharacter card
			List<SelectCardDecision> storedSelect = new List<SelectCardDecision>();
			// Any hero character card in play may be picked, including this one; the self case is
			// handled below.
			IEnumerator selectCoroutine = SelectCard(DecisionMaker, SelectionType.RedirectDamageDirectedAtTarget, new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && c.IsInPlay, "hero character", true), storedSelect, false, null);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(selectCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(selectCoroutine);
				yield return null;
			}

			SelectCardDecision selectedPlusOverride = storedSelect.FirstOrDefault();

			// When no decision was stored, the power ends with no effect.
			if (selectedPlusOverride != null)
			{
				Card selected = selectedPlusOverride.SelectedCard;
				if (selected != Card) 
				{
					RedirectDamageStatusEffect rdse = new RedirectDamageStatusEffect();
					// Besides ending at the start of this turn taker's next turn, the effect also
					// ends if this card flips.
					rdse.CardFlippedExpiryCriteria.Card = Card;
					rdse.UntilStartOfNextTurn(TurnTaker);
					rdse.RedirectTarget = this.Card;
					rdse.TargetCriteria.IsSpecificCard = selected;
					// The card that finally takes the redirected damage regains 1 HP. For example,
					// 3 damage aimed at the chosen hero lands on this card, which then regains 1.
					rdse.FinalTargetRegainsHP = 1;

					selectCoroutine = AddStatusEffect(rdse, true);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(selectCoroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(selectCoroutine);
						yield return null;
					}
				}
				else
				{
					selectCoroutine = SendMessage(this.Card.Title + " cannot redirect damage to himself.");
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(selectCoroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(selectCoroutine);
						yield return null;
					}
				}
			}
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
					//One target in play regains 1 HP
				case 0:
					{
						// The player may choose any target in play, from any side.
						IEnumerator coroutine = GainHP(DecisionMaker, (Card c) => c.IsTarget && c.IsInPlay, 1, 1);

						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}


					//This card becomes a target until the start of the next turn
				case 1:
					{
						MakeTargetStatusEffect makeTargetStatusEffect = new MakeTargetStatusEffect(0, true);
						makeTargetStatusEffect.CardsToMakeTargets.IsSpecificCard = Card;
						makeTargetStatusEffect.UntilStartOfNextTurn(TurnTaker);
						IEnumerator coroutine = AddStatusEffect(makeTargetStatusEffect, true);

						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}

					//Targets cannot regain HP until the start of the next turn
				case 2:
					{
						CannotGainHPStatusEffect cghp = new CannotGainHPStatusEffect();
						// The criteria matches every target, heroes and villains alike.
						cghp.TargetCriteria.IsTarget = true;
						cghp.UntilStartOfNextTurn(TurnTaker);
						IEnumerator coroutine = AddStatusEffect(cghp, true);

						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}
			}

			yield break;
		}
	}
}
