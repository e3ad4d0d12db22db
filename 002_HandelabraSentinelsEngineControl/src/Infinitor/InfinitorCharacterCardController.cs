using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Infinitor
{
    /// <summary>
    /// Villain character card. It flips to its back when at least H manifestations are in play at
    /// turn start, and flips to the front when none are.
    /// </summary>
    public class InfinitorCharacterCardController : VillainCharacterCardController
    {
        public InfinitorCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            this.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsManifestation, "manifestation"), () => true);

            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1).Condition = () => !this.Card.IsFlipped;
            this.SpecialStringMaker.ShowLowestHP(1, cardCriteria: new LinqCardCriteria((Card c) => c.IsManifestation, "manifestation")).Condition = () => this.Card.IsFlipped;
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2).Condition = () => this.Card.IsFlipped;
        }

        public override void AddTriggers()
        {
            // Front
            base.AddTriggers();

            // Challenge mode
            if (base.IsGameChallenge)
            {
                // Reduce damage dealt to manifestation cards by 2.
                base.AddReduceDamageTrigger((Card c) => c.IsManifestation, 2);
            }
        }

        public override void AddSideTriggers()
        {
            if (!this.Card.IsFlipped)
            {
                // At the start of the villain turn, if there are at least [H] manifestation cards in play, flip this card.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => FlipThisCharacterCardResponse(p), TriggerType.FlipCard, (p) => FindCardsWhere(new LinqCardCriteria((Card c) => c.IsManifestation && c.IsInPlayAndHasGameText)).Count() >= this.H));

                // Reduce damage dealt to villain cards by 1.
                AddSideTrigger(AddReduceDamageTrigger((Card c) => c.IsVillain, 1));

                // At the end of the villain turn, deal 1 hero target with the highest HP [H - 1] energy damage.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => DealDamageToHighestHP(base.CharacterCard, 1, (Card c) => c.IsHero, H - 1, DamageType.Energy, numberOfTargets: 1), TriggerType.DealDamage));

                if (this.GameController.Game.IsAdvanced)
                {
                    // At the end of the villain turn, play cards from the top of the villain deck until there are [H + 1] manifestation cards in play.
                    AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => PlayManifestationCardsResponse(p), TriggerType.PlayCard));
                }
            }
            else
            {
                // At the start of the villain turn, if there are no manifestation cards in play, flip this card.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => FlipThisCharacterCardResponse(p), TriggerType.FlipCard, (p) => FindCardsWhere(new LinqCardCriteria((Card c) => c.IsManifestation && c.IsInPlayAndHasGameText)).Count() == 0));

                // At the end of the villain turn, destroy the manifestation card with the lowest HP, then deal the 2 hero targets with the highest HP [H] projectile damage.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => DestroyCardAndDealDamageResponse(p), TriggerType.DealDamage));

                if (this.GameController.Game.IsAdvanced)
                {
                    // Increase damage dealt by villain cards by 1.
                    Func<DealDamageAction, bool> specialCriteria = (DealDamageAction dd) => dd.DamageSource.IsVillain;
                    AddSideTrigger(AddIncreaseDamageTrigger(specialCriteria, 1));
                }
            }
            // The defeat triggers are re-added on every side, since side triggers are rebuilt each
            // time the card flips.
            AddDefeatedIfDestroyedTriggers();
        }

        /// <summary>
        /// The destruction may find nothing to destroy, yet the damage step below still happens in
        /// every case.
        /// </summary>
        private IEnumerator DestroyCardAndDealDamageResponse(PhaseChangeAction p)
        {
            List<Card> storedResults = new List<Card>();
            IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsManifestation && c.IsInPlayAndHasGameText, storedResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }

            if (storedResults.Count() > 0)
            {
                // Destroy a manifestation card
                coroutine = this.DestroyCard(storedResults.First(), false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }

            // Then deal the 2 hero targets with the highest HP [H] projectile damage.
            coroutine = this.DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, H, DamageType.Projectile, numberOfTargets: 2);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }

            yield break;
        }

        /// <summary>
        /// Plays villain cards until H + 1 manifestations are in play. With H = 3 it stops at 4.
        /// </summary>
        private IEnumerator PlayManifestationCardsResponse(PhaseChangeAction p)
        {
            // If there are already [H + 1] manifestation cards in play, this action does nothing.
            if (FindCardsWhere(new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsManifestation)).Count() >= H + 1)
            {
                IEnumerator coroutine = this.SendMessage("There are already " + (H + 1) + " manifestation cards in play.", Priority.Low, null, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
                yield break;
            }
            // If there are not enough manifestation cards to play in both deck and trash, then no more cards can be played, and we return with a message to that effect.
            if (!AreThereEnoughManifestationCardsToKeepPlaying())
            {
                IEnumerator coroutine = this.SendMessage("There are no manifestation cards in " + TurnTaker.Deck.GetFriendlyName() + " nor " + TurnTaker.Trash.GetFriendlyName() + ".", Priority.Medium, null, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
                yield break;
            }
            // Else, we play some number of cards
            while (!this.GameController.IsGameOver 
                && FindCardsWhere(new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsManifestation)).Count() < H + 1)
            {
                // This check runs before every play, so the loop ends once no manifestation is
                // left in the deck or trash, even when the count is still short.
                if (AreThereEnoughManifestationCardsToKeepPlaying())
                {
                    // And play the top card of the villain deck.
                    List<Card> playedCards = new List<Card>();
                    IEnumerator coroutine = this.PlayTopCardOfDeck(base.TurnTakerController, false, 1, false, playedCards);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                    // Stop if nothing could be played.
                    if (playedCards.Count == 0)
                    {
                        break;
                    }
                }
                else
                {
                    IEnumerator coroutine = this.SendMessage("There are no more manifestation cards in " + TurnTaker.Deck.GetFriendlyName() + " nor " + TurnTaker.Trash.GetFriendlyName() + ".", Priority.Medium, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                    break;
                }
            }
            yield break;
        }

        /// <summary>
        /// True if any manifestation is in the deck or trash; playing from an empty deck can
        /// reshuffle the trash.
        /// </summary>
        private bool AreThereEnoughManifestationCardsToKeepPlaying()
        {
            return base.TurnTaker.Deck.Cards.Union(base.TurnTaker.Trash.Cards).Any((Card c) => c.IsManifestation);
        }
    }
}
