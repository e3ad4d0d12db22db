/*
 * Runs an environment card whose only effects come from two environment-turn triggers. At the end
 * of the turn it deals 2 fire damage to all targets. If the card is still active afterwards, each
 * player is asked to destroy ongoing cards, and hero characters whose player destroyed none take 2
 * more fire damage. At the start of the turn, one hero with at least two cards in hand may discard
 * two to destroy the card. If no hero has two cards, only a message is sent.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
    public class FireInTheBiosphereCardController : CardController
    {
        public FireInTheBiosphereCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // "At the end of the environment turn, this card deals 2 Fire damage to all targets"
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.DestroyCard });

            // At the start of the environment turn, a hero may discard 2 cards to destroy this card.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardToDestroyResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        /// <summary>
        /// Entering play has no effect of its own; everything happens through the triggers added
        /// above.
        /// </summary>
        public override IEnumerator Play()
        {
            yield break;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The criteria accept every card, so the damage call is not limited to heroes or
            // villains; it goes to every target in play.
            IEnumerator dealDamageE = this.DealDamage(this.Card, (Card card) => true, 2, Model.DamageType.Fire);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
            }

            // The damage pass can leave this card out of play or without its game text. In that
            // case the destroy-or-take-damage follow-up is skipped entirely.
            if (Card.IsInPlayAndHasGameText)
            {
                List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
                // The criteria cover every turn taker and any ongoing card. Each resulting
                // DestroyCardAction is collected in storedResults, which is then used to work out
                // who destroyed nothing.
                IEnumerator destroyE = this.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "heroes with ongoing cards in play"), new LinqCardCriteria((Card c) => c.IsOngoing), new int?(1), new int?(0), new int?(0), storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                }

                // "then this card deals 2 Fire damage to each hero character that did not destroy a card this way."
                IEnumerable<HeroTurnTakerController> heroesThatDidNotDestroyCards = GetHeroesThatDidNotDestroyCards(storedResults);
                // Only hero character cards are hit, and only when their owner's controller is
                // among the heroes that did not destroy a card. For example, if one of three
                // heroes destroyed an ongoing card, the other two heroes' character cards each
                // take 2 fire damage.
                IEnumerator moreDamageE = this.DealDamage(this.Card, (Card c) => c.IsHeroCharacterCard && heroesThatDidNotDestroyCards.Contains(FindHeroTurnTakerController(c.Owner.ToHero())), 2, Model.DamageType.Fire);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moreDamageE);
                }
                else
                {
                    GameController.ExhaustCoroutine(moreDamageE);
                }
            }
        }

        private IEnumerator DiscardToDestroyResponse(PhaseChangeAction phaseChange)
        {
            // The players may select a hero with at least 2 cards in hand to discard 2 cards; if they do, destroy this card.
            if (GameController.AllHeroes.Any((HeroTurnTaker hero) => hero.Hand.Cards.Count() >= 2))
            {
                // The selection is limited to heroes holding two or more cards, so the chosen hero
                // can always cover the full two-card discard.
                List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                IEnumerator selectTurnTakerE = this.SelectHeroTurnTaker(null, SelectionType.DiscardCard, storedResults, true, false, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && tt.ToHero().Hand.Cards.Count() >= 2, "heroes with at least 2 cards in hand"), 2);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectTurnTakerE);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectTurnTakerE);
                }

                // Only completed decisions are used. If the players decline or the choice is not
                // completed, storedTurnTaker stays null and the card is neither discarded for nor
                // destroyed.
                TurnTaker storedTurnTaker = storedResults.Where(d => d.Completed).Select(d => d.SelectedTurnTaker).FirstOrDefault();
                if (storedTurnTaker != null)
                {
                    IEnumerator discardE = this.SelectAndDiscardCards(GameController.FindTurnTakerController(storedTurnTaker).ToHero(), 2, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(discardE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(discardE);
                    }

                    // The card is destroyed only after the discard coroutine has finished.
                    IEnumerator destroyE = this.DestroyCard(Card);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(destroyE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(destroyE);
                    }
                }
            }
            else
            {
                // This branch runs when every hero holds fewer than two cards, so the destroy
                // option is not offered at all.
                IEnumerator message = GameController.SendMessageAction("There are no heroes with enough cards in their hand to destroy Fire In The Biosphere.", Priority.High, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                }
                Log.Debug("There are no heroes with enough cards in their hand to destroy Fire In The Biosphere.");
            }
        }
    }
}
