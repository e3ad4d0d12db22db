/*
 * Link card that sits next to a hero character card and lends that card an extra power.
 * AddAsPowerContributor makes the engine call AskIfContributesPowersToCardController for card
 * controllers. This card answers only for the card it is next to, and the power it supplies runs
 * the discard-then-search coroutine below, acting for the host's hero.
 */
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class MicroAssemblerCardController : LinkCardController
    {
        public MicroAssemblerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Restricts hosts to hero character cards, and the power contribution depends on which
            // one this card ends up next to.
            NextToCriteria = new LinqCardCriteria((Card c) => c.IsHeroCharacterCard, "hero character");
            // Without this registration the engine would not ask this card for contributed powers.
            AddAsPowerContributor();
        }

        public override void AddTriggers()
        {
            base.AddTriggers();
        }

        public override IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController)
        {
            // Returns null, meaning no powers, when this card has no host or when the controller
            // asked about belongs to a different card.
            if (GetCardThisCardIsNextTo() != null && cardController.Card == GetCardThisCardIsNextTo())
            {
                List<Power> explicitIndexList = new List<Power>();
                // The response coroutine is built from the host's controller, so the discard and
                // search act for the hero who owns the host card, not for this link's owner.
                Power power = new Power(cardController.DecisionMaker, cardController, "Discard a card. Then, search your deck for an equipment card and put it either into your hand or into play. Then shuffle your deck.", DiscardAndSearchResponse(cardController), 0, null, GetCardSource());
                explicitIndexList.Add(power);
                return explicitIndexList;
            }
            return null;
        }
        /// <summary>
        /// The search runs after the discard whether or not a card was actually discarded, because
        /// the discard's result is never checked.
        /// </summary>
        private IEnumerator DiscardAndSearchResponse(CardController cardWithPower)
        {
            HeroTurnTakerController hero = cardWithPower.HeroTurnTakerController;

            IEnumerator coroutine = SelectAndDiscardCard(hero);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Both count arguments are 1, so one equipment card is taken from the hero's deck.
            coroutine = SearchForCards(hero, true, false, 1, 1, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"), true, true);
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
    }
}
