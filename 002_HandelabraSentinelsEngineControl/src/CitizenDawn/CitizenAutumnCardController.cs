/*
 * At the end of its owner's turn, finds the hero character card with the lowest HP and destroys
 * every in-play Ongoing card owned by that hero; if there is none, it sends a low-priority message
 * instead. The constructor adds a special string so players can see which hero is lowest. The
 * search result comes back through a list that the engine coroutine fills, so the list is read
 * only after that coroutine has been run or yielded.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenAutumnCardController : CardController
    {
        public CitizenAutumnCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroCharacterCardWithLowestHP();
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DestroyOngoingResponse(p), TriggerType.DestroyCard);

        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DestroyOngoingResponse(PhaseChangeAction phaseChange)
        {
            // Filled by FindTargetWithLowestHitPoints; if no hero character card qualifies it
            // stays empty, and the response then ends without acting.
            List<Card> lowestCard = new List<Card>();
            // A count of 1 means at most one card is added to lowestCard.
            IEnumerator lowestE = GameController.FindTargetWithLowestHitPoints(1, (Card card) => card.IsHeroCharacterCard, lowestCard, null, null, false, false, null, GetCardSource());
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(lowestE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(lowestE);
                yield return null;
            }
            // Guards the empty list and checks that the owner is a hero before ToHero() converts
            // it.
            if (lowestCard.FirstOrDefault() != null && lowestCard.FirstOrDefault().Owner.IsHero)
            {
                HeroTurnTaker hero = lowestCard.First().Owner.ToHero();
                // Matches cards owned by that hero that are Ongoing and in play; the same cards in
                // hand or trash are ignored.
                Func<Card, bool> findOngoingsForHero = (Card card) => card.Owner == hero && card.IsOngoing && card.IsInPlay;
                // Checking first lets the card report an empty result instead of calling
                // DestroyCards with nothing to match.
                if (GameController.FindCardsWhere(findOngoingsForHero).Count() > 0)
                {
                    IEnumerator destroyE = DestroyCards(DecisionMaker, findOngoingsForHero);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyE);
                        yield return null;
                    }
                }
                else
                {
                    // The text is built from the hero's name and this card's title, for example
                    // "<hero> had no ongoing cards for <title> to destroy."
                    IEnumerator message = GameController.SendMessageAction(hero.Name + " had no ongoing cards for " + Card.Title + " to destroy.", Priority.Low, GetCardSource(), null, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(message);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(message);
                        yield return null;
                    }
                    Log.Debug(hero.Name + " had no ongoing cards to destroy.");
                }
            }
            yield break;
        }
    }
}
