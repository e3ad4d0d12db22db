using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    /// <summary>
    /// Keeps itself and every card under it indestructible, so rescued victims cannot be lost.
    /// </summary>
    public class SafeHouseCardController : CardController
    {
        public SafeHouseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            //show special string for number of cards under safe house
            SpecialStringMaker.ShowNumberOfCardsUnderCard(Card);
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override IEnumerator Play()
        {
            //Reveal cards from the deck until a victim card is revealed and put it into play.
            IEnumerator routine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsVictim, "victim"), 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        public override void AddTriggers()
        {
            //6.	As the first response each time Spite flips to her villain side, she deals herself 5 toxic damage plus 5 toxic damage for each other card under Safe House.
            if (!CharacterCard.IsPromoCard)
            {
                AddTrigger((FlipCardAction flip) => flip.CardToFlip.Card == CharacterCard, DealSelfDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
            }
        }

        private IEnumerator DealSelfDamageResponse(FlipCardAction flip)
        {
            // Five per card underneath, for example 3 rescued victims give 15 toxic damage, and an
            // empty pile gives 0.
            int damageAmount = 5 * Card.UnderLocation.Cards.Count();
            IEnumerator routine = DealDamage(CharacterCard, CharacterCard, damageAmount, DamageType.Toxic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == Card || card.Location == Card.UnderLocation;
        }
    }
}
