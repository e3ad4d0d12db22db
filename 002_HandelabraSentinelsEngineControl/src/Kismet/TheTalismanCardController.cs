/*
 * Drives a villain card that cannot be destroyed and instead flips whenever damage leaves it at 0
 * HP or below. Each flip sets its maximum HP to 7 and moves it. When it lands unflipped it goes
 * back to the villain play area. When it lands flipped it goes to the play area of the owner of
 * the hero character card with the highest HP. While unflipped, it raises damage from the villain
 * character card by the number of jinx keepers in play. Its power does something only while a
 * hero's play area holds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
	public class TheTalismanCardController : VillainCharacterCardController
	{
		public TheTalismanCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            // Listed as a power source so UsePower below can be offered. The power itself checks
            // whether a hero owns the card's current location.
            this.GameController.AddCardControllerToList(CardControllerListType.AddsPowers, this);

            this.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsJinx, "jinx")).Condition = () => !Card.IsFlipped;
            this.SpecialStringMaker.ShowHeroCharacterCardWithHighestHP(1, 1);

            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
		}

		public override void AddSideTriggers()
		{
			// HitPoints is read after the damage resolves, so reaching 0 or below flips the card
			// instead of destroying it. This trigger is added on both sides, so every drop to 0
			// flips it again.
			AddSideTrigger(AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == Card && !(Card.HitPoints.Value > 0), this.FlipCardResponse, TriggerType.FlipCard, TriggerTiming.After));
			// The jinx count is recomputed for each damage action and counts only keepers in play
			// with game text. For example, two such jinxes turn 3 damage into 5.
			if (!Card.IsFlipped)
			{
				//Damage dealt by the villain character card is increased by 1 for each jinx in play.
                AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), dd => FindCardsWhere((Card c) => c.IsKeeper && c.IsInPlayAndHasGameText && c.IsJinx).Count()));
			}
		}

		public IEnumerator FlipCardResponse(DealDamageAction dd)
		{
			IEnumerator coroutine = this.FlipCard(this);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
            // IsFlipped is checked only after the base handling and the HP change. By then it
            // reflects the side the card has just flipped to.
            IEnumerator coroutine = base.AfterFlipCardImmediateResponse();
			IEnumerator changeMaxHPCoroutine = base.ChangeMaximumHP(Card, 7, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				yield return GameController.StartCoroutine(changeMaxHPCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				GameController.ExhaustCoroutine(changeMaxHPCoroutine);
				yield return null;
			}
			//When flipped, place this card in the villain play area, or in the play area of the hero character with highest HP.
			if (!Card.IsFlipped)
			{
				IEnumerator moveCoroutine = base.MoveCard(Card, this.TurnTaker.PlayArea, false, false, false, false, false, null, null, null, false, false, false);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(moveCoroutine);
					yield break;
				}
				GameController.ExhaustCoroutine(moveCoroutine);
			}
			else
			{
				List<Card> storedHighest = new List<Card>();
				// If no hero character card is found, storedHighest stays empty and the card stays
				// where it is.
				IEnumerator findHighestCoroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHeroCharacterCard, storedHighest, null);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(findHighestCoroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(findHighestCoroutine);
					yield return null;
				}
                Card highestHero = storedHighest.FirstOrDefault();
				if (highestHero != null)
				{
					IEnumerator moveCoroutine = MoveCard(Card, highestHero.Owner.PlayArea, false, false, false, false, true, null, null, null, false, false, false);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(moveCoroutine);
						yield break;
					}
					GameController.ExhaustCoroutine(moveCoroutine);
				}
			}
			yield break;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			List<SelectTurnTakerDecision> selectedTurnTakers = new List<SelectTurnTakerDecision>();
			// The owner of the card's current location decides the outcome. If it is the
			// villain's, the method ends with no choice and no reveal.
			TurnTaker ownerTurnTaker = this.Card.Location.OwnerTurnTaker;
			if (ownerTurnTaker.IsHero)
			{
				HeroTurnTakerController heroTurnTaker = this.FindHeroTurnTakerController(ownerTurnTaker.ToHero());
				// The hero holding the card makes the choice. It may pick any non-hero turn taker,
				// or any hero that is neither incapacitated nor out of the game.
				IEnumerator coroutine = this.SelectTurnTaker(heroTurnTaker, SelectionType.RevealCardsFromDeck, selectedTurnTakers, false, false, (TurnTaker tt) => !tt.IsHero || (tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame), 3, null);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
                if (DidSelectTurnTaker(selectedTurnTakers))
                {
                    TurnTaker tt = base.GetSelectedTurnTaker(selectedTurnTakers);
                    // Reveals the top 3 cards of the chosen turn taker's deck. The holding hero
                    // then returns them in any order.
                    coroutine = this.RevealTheTopCardsOfDeck_MoveInAnyOrder(heroTurnTaker, tt, 3, null, false, true, null, false);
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

        /// <summary>
        /// Returns true only for this card, so other cards' destructibility is unaffected by the
        /// MakesIndestructible registration.
        /// </summary>
        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == Card;
        }
	}
}
