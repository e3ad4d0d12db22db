/*
 * When played, the villain character card deals H melee damage to the highest-HP hero target. Then
 * the hero with the most cards in hand is found, and that hero discards H cards. The search fills
 * a list owned by this method, so it must finish before the list is read, and only the list's
 * first entry is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class IronJusticeCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public IronJusticeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            var dealDamage = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, this.H, DamageType.Melee, false, false, null, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
                yield return null;
            }
            // Receives the result of FindHeroWithMostCardsInHand; if the search stores nothing,
            // the list stays empty and the discard is skipped.
            var allPlayersWithMostCards = new List<TurnTaker>();
            var findAllPlayersWithMostCards = this.FindHeroWithMostCardsInHand(allPlayersWithMostCards, 1, 1, null, null, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(findAllPlayersWithMostCards);
            }
            else
            {
                base.GameController.ExhaustCoroutine(findAllPlayersWithMostCards);
                yield return null;
            }
            if (allPlayersWithMostCards.Count() > 0)
            {
                var playerWithMostCards = allPlayersWithMostCards.First();
                // Guards against a null entry and a non-hero turn taker before ToHero is called.
                // For example, H = 3 makes the chosen hero discard 3 cards.
                if (playerWithMostCards != null && playerWithMostCards.IsHero)
                {
                    var discard = this.SelectAndDiscardCards(this.FindHeroTurnTakerController(playerWithMostCards.ToHero()), new int?(this.H), false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(discard);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(discard);
                        yield return null;
                    }
                }
            }
            yield break;
        }
    }
}
