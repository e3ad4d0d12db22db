/*
 * Destroys a hero ongoing card chosen by the decision maker and, if one was destroyed, follows up
 * on its owner. Cards from the owner's deck are revealed, an ongoing card among them is put into
 * play and the rest are discarded. The villain character then deals 2 energy damage to targets in
 * that owner's play area.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class TemporalKeelhaulCardController : CardController
    {
        public TemporalKeelhaulCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            var storedResults = new List<DestroyCardAction>();
            //DESTROY 1 HERO ONGOING CARD
            var destroy = this.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsHero && c.IsOngoing, "hero ongoing"), false, storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroy);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroy);
                yield return null;
            }
            var destroyed = storedResults.FirstOrDefault();
            // Without a destruction, neither the reveal nor the damage happens.
            if (destroyed != null && destroyed.CardToDestroy != null)
            {
                //REVEAL CARDS FROM THAT HERO'S DECK, PUT 1 ONGOING CARD INTO PLAY AND DISCARD THE REST
                var revealPlay = RevealCards_PutSomeIntoPlay_DiscardRemaining(destroyed.CardToDestroy.Card.Owner.Deck, null, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), true, null, null, null, false, 1);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(revealPlay);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(revealPlay);
                    yield return null;
                }
                //THAT HERO TAKES 2 ENERGY
                var deal = DealDamage(this.CharacterCard, (Card c) => c.Location.IsPlayAreaOf(destroyed.CardToDestroy.Card.Owner), 2, DamageType.Energy);
                // The damage criteria matches every card located in the destroyed card's owner's
                // play area, not only the character card, so other targets there are hit as well.
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(deal);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(deal);
                    yield return null;
                }
            }

        }

    }
}
