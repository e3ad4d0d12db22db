/*
 * Implements a two-sided villain character. Its front side waits for all projections to leave
 * play, and its back side collects destroyed projections under itself as the heroes' win counter.
 * AddSideTriggers registers different triggers depending on Card.IsFlipped, and
 * DestroyAndFlipResponse is what turns the card from the first side to the second. Some triggers
 * apply on both sides: environment damage to this card is redirected, its destruction is
 * prevented, and removing or destroying it ends the game as a heroes' loss. The turn taker
 * controller's IsGameWinnable uses the same twice-H threshold as CheckForWinResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
    public class TheDreamerCharacterCardController : VillainCharacterCardController
    {
        public TheDreamerCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The projection count is shown only on side A and the under-card count only on side
            // B, matching the side that uses each number.
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsProjection, "projection", false, false, null, null), null, null).Condition = (() => !Card.IsFlipped);
            base.SpecialStringMaker.ShowHeroCharacterCardWithLowestHP(1, 1);
            base.SpecialStringMaker.ShowNumberOfCardsUnderCard(Card, (new Func<bool>(() => true))).Condition = (() => Card.IsFlipped);
        }

        public override void AddTriggers()
        {
            // This challenge trigger is not registered through AddSideTrigger, so it is not tied
            // to either side.
            if (this.IsGameChallenge)
            {
                base.AddIncreaseDamageTrigger((DealDamageAction c) => c.Target == Card, 5);
            }
            base.AddTriggers();
        }

        public override void AddSideTriggers()
        {
            // The set of triggers depends on which side is showing when they are registered.
            if (!Card.IsFlipped)
            {
                //Side A:

                AddSideTrigger(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction a) => this.DestroyAndFlipResponse(a), new[] { TriggerType.DestroyCard, TriggerType.FlipCard }));

                if (base.IsGameAdvanced)
                {
                    AddSideTrigger(AddReduceDamageTrigger((Card c) => c.IsProjection, 1));
                }
            }
            else
            {
                //Side B:
                AddSideTrigger(base.AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.PostDestroyDestinationCanBeChanged && d.CardToDestroy.Card.IsProjection && d.WasCardDestroyed, (DestroyCardAction d) => this.MoveUnderCardResponse(d), TriggerType.MoveCard, TriggerTiming.After));

                //"At the start of the villain turn, if there are at least twice H cards under this card, the heroes win."
                AddSideTrigger(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction a) => this.CheckForWinResponse(a), TriggerType.GameOver));
                // At the end of the villain turn, side B deals damage and then plays cards, both
                // scaled by H in DealDamageResponse.
                AddSideTrigger(this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction a) => this.DealDamageResponse(a), TriggerType.DealDamage, null));
                if (base.IsGameAdvanced)
                {
                    AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget, 1));
                }
            }

            //Side A and B:
            AddSideTrigger(base.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == Card && dd.DamageSource.IsEnvironment, (DealDamageAction dd) => this.MaybeRedirectResponse(dd), TriggerType.RedirectDamage, TriggerTiming.Before));

            //"Prevent the destruction of this card by any means."
            AddSideTrigger(base.AddTrigger<DestroyCardAction>((DestroyCardAction destroyCard) => destroyCard.CardToDestroy == this, (DestroyCardAction destroyCard) => this.CannotBeMovedResponse(destroyCard), TriggerType.Hidden, TriggerTiming.Before));

            //"If this card would be removed from the game, the heroes lose."
            AddSideTrigger(base.AddTrigger<MoveCardAction>((MoveCardAction moveCard) => moveCard.CardToMove == Card && moveCard.Destination.Name == LocationName.OutOfGame, (MoveCardAction m) => HeroesLoseResponse(m), TriggerType.GameOver, TriggerTiming.Before));

            //"If this card would be destroyed, the heroes lose."
            AddBeforeDestroyAction((GameAction ga) => HeroesLoseResponse(ga));
        }

        private IEnumerator DestroyAndFlipResponse(PhaseChangeAction a)
        {
            // Counts only projections that are in play with game text; for example, while 2 such
            // projections remain, the start of the turn does nothing.
            if (base.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsProjection, false).Count() == 0)
            {
                // H hero ongoing cards are destroyed before the flip, for example 4 when H = 4.
                IEnumerator destroyCoroutine = base.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsOngoing, "hero ongoing"), new int?(this.H));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyCoroutine);
                    yield return null;
                }
                IEnumerator flipCoroutine = base.FlipCard(this);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(flipCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(flipCoroutine);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator CheckForWinResponse(PhaseChangeAction a)
        {
            // The win threshold is twice H cards under this card, for example 8 when H = 4. It is
            // checked only at the start of the villain turn, so reaching it earlier takes effect
            // when that turn begins.
            if (Card.UnderLocation.Cards.Count() >= this.H * 2)
            {
                IEnumerator gameOverCoroutine = base.GameOver(EndingResult.AlternateVictory, "The heroes have awoken The Dreamer and are saved from her projections! Congratulations!");
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(gameOverCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(gameOverCoroutine);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator MaybeRedirectResponse(DealDamageAction dd)
        {
            var storedResults = new List<Card>();
            // The lowest-HP hero character card is looked up first; if none is found, the
            // environment damage stays on this card.
            IEnumerator enemyCoroutine = base.FindTargetWithLowestHitPoints(1, (Card c) => c.IsHeroCharacterCard, storedResults, new List<DealDamageAction>
            {
                dd
            });

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(enemyCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(enemyCoroutine);
                yield return null;
            }
            if (storedResults.Count() > 0)
            {
                Card card = storedResults.First();
                enemyCoroutine = base.RedirectDamage(dd, card, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(enemyCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(enemyCoroutine);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction a)
        {
            // Every non-villain target takes H − 2 psychic damage, and then H − 2 cards are played
            // from the villain deck; for example, 2 and 2 when H = 4.
            IEnumerator damageCoroutine = base.DealDamage(Card, (Card c) => !c.IsVillain, this.H - 2, DamageType.Psychic);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
            IEnumerator flipCoroutine = base.PlayTopCardOfDeck(base.TurnTakerController, false, this.H - 2, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(flipCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(flipCoroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator HeroesLoseResponse(GameAction action)
        {
            // Both the move out of the game and the pending destruction end the game as this loss,
            // with the same message.
            IEnumerator gameOverCoroutine = base.GameOver(EndingResult.AlternateDefeat, "The Dreamer was destroyed; Vanessa Long is now lost to history.");
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gameOverCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gameOverCoroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator MoveUnderCardResponse(DestroyCardAction d)
        {
            // The trigger condition has already checked that the destination may be changed and
            // that the projection was actually destroyed. Each such projection therefore adds one
            // to the count read by CheckForWinResponse.
            d.SetPostDestroyDestination(this.Card.UnderLocation);
            yield return null;
        }
    }
}
