/*
 * When played, the hero chooses one villain card in play that is not a character, not
 * indestructible and not a one-shot, and that card goes back to its owner's deck. Then the
 * character card deals 2 projectile damage to the villain target with the highest HP. If nothing
 * is selected, the move is skipped but the damage still happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
	public class IntoTheStratosphereCardController : CardController
	{
		public IntoTheStratosphereCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Displays the villain target with the highest HP, which is the target of the closing
            // damage step.
            SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(1, 1);
        }
		
		public override IEnumerator Play()
		{
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // The criteria exclude character cards, indestructible cards and one-shots; the
            // selection is tagged as MoveCardOnDeck.
            IEnumerator selectCard = SelectCard(this.HeroTurnTakerController, SelectionType.MoveCardOnDeck, new LinqCardCriteria((c) => IsVillain(c) && c.IsInPlay && !c.IsCharacter && !GameController.IsCardIndestructible(c) && !c.IsOneShot, "non-indestructible non-character villain cards in play", false), storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectCard);
            }
            else
            {
                GameController.ExhaustCoroutine(selectCard);
            }

            // Only a completed decision counts; FirstOrDefault yields null when none completed,
            // and the next check handles that.
            SelectCardDecision selectCardDecision = (from d in storedResults
                                                     where d.Completed
                                                     select d).FirstOrDefault();

            

            if ((selectCardDecision != null) && selectCardDecision.SelectedCard != null)
            {
                Card cardToMove = selectCardDecision.SelectedCard;
                // When there is only one candidate, a message names it; the move below happens
                // either way.
                if (selectCardDecision.Choices.Count() == 1)
                {
                    // The wording picks "hero" when this card's turn taker is a villain and
                    // "villain" otherwise, so a hero owner sees "villain", matching the
                    // villain-only criteria.
                    string fromLocation = IsVillain(TurnTaker) ? "hero" : "villain";
                    IEnumerator messageCoroutine = SendMessage(cardToMove.Title+" is the only non-indestructible "+fromLocation+" card in play.", Priority.Low, selectCardDecision.Choices, showCardSource: true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(messageCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(messageCoroutine);
                    }
                }
                // The card goes to its owner's deck, not to the deck of the player who played this
                // card.
                IEnumerator moveCoroutine = MoveCard(cardToMove, cardToMove.Owner.Deck, false, false, false, true, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveCoroutine);
                }
            }

            //dealdamage
            IEnumerator damageCoroutine = DealDamageToHighestHP(this.CharacterCard, 1, (Card card) => IsVillain(card), 2, DamageType.Projectile);
            // The damage step runs whether or not a card was moved: 2 projectile damage from the
            // character card to the one villain target with the highest HP.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damageCoroutine);
            }
        }
    }
}
