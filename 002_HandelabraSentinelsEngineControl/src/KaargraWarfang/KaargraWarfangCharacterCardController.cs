using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Villain character for Kaargra Warfang. She is not a target while unflipped and becomes a 40
    /// HP target when flipped, and while flipped she blocks every hero victory except premature
    /// ones.
    /// </summary>
    public class KaargraWarfangCharacterCardController : VillainCharacterCardController
    {
        private const string HeroesCannotWinMessage = "HeroesCannotWinMessage";

        public KaargraWarfangCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // These highlight the highest and second highest HP hero targets, the ones the flipped
            // end-of-turn damage hits, and are shown only while the card is flipped.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1).Condition = () => Card.IsFlipped;
            SpecialStringMaker.ShowHeroTargetWithHighestHP(2, 1).Condition = () => Card.IsFlipped;
        }

        /// <summary>
        /// The character card is never destroyed outright. A destroy attempt is routed through
        /// DestroyAttempted, which flips her back instead.
        /// </summary>
        public override bool CanBeDestroyed { get { return false; } }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // In challenge mode, whenever a Gladiator enters play, put a Title card from the Title Deck under it.
            if (IsGameChallenge) AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => p.CardEnteringPlay.IsGladiator, new Func<CardEntersPlayAction, IEnumerator>(this.ChallengeModeResponse), new TriggerType[] { TriggerType.RevealCard }, TriggerTiming.After);
        }

        /// <summary>
        /// Side triggers are rebuilt per face, so each branch holds only the triggers for the side
        /// currently showing.
        /// </summary>
        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // At the start of the villain turn, if this card is not flipped and there are no Gladiator cards in play, flip this card.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => FlipCard(this), TriggerType.FlipCard, (PhaseChangeAction p) => FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsGladiator).Count() == 0));

                // At the end of the villain turn, if this card is not flipped, play the top card of the villain deck.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => PlayTheTopCardOfTheVillainDeckWithMessageResponse(p), TriggerType.PlayCard));

                // At the end of the villain turn, if this card is not flipped and this is advanced, add 2 tokens to the Bloodsworn Favor pool.
                if (IsGameAdvanced) AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => base.AddTokensToPool(BloodswornFavorPool, 2), TriggerType.AddTokensToPool));
            }
            else
            {
                // When the heroes would win the game, cancel that.
                AddSideTrigger(AddTrigger((GameOverAction ga) => ga.ResultIsVictory && //The result of gameover is a victory
                   ga.EndingResult != EndingResult.PrematureVictory, // But it isn't a premature thing
                    CancelWithMessageResponse, TriggerType.CancelAction, TriggerTiming.Before));

                // At the end of the villain turn, if this card is flipped, this card deals the hero target with the highest HP {H} melee damage and the hero target with the second highest HP {H - 1} melee damage, then play the top card of the villain deck.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealEndOfTurnDamageResponse, new[] { TriggerType.DealDamage, TriggerType.PlayCard }));

                // Defeated if moved out of the game.
                AddDefeatedIfMovedOutOfGameTriggers();

                // At the end of the villain turn, if this card is flipped and this is advanced, put 2 Title cards from the Title Deck under this card.
                if (IsGameAdvanced) AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, RevealTitleCardsResponse, TriggerType.RevealCard));
            }
        }

        /// <summary>
        /// Up to 2 Titles go under her. A short Title Deck gives 0 or 1 with a message, and the
        /// loop below then moves whatever was found.
        /// </summary>
        private IEnumerator RevealTitleCardsResponse(PhaseChangeAction p)
        {
            // Reveal two cards from the Title Deck.
            List<Card> storedResults = new List<Card>();
            IEnumerator revealCoroutine = RevealCards(TitleDeck, 2, storedResults, false, RevealedCardDisplay.None);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(revealCoroutine);
            }

            // If no Title cards are revealed:
            if (storedResults.Count() == 0)
            {
                // A message is displayed saying there are no Title cards in the Title Deck.
                revealCoroutine = SendMessage($"There are no Title cards in the Title Deck to put under {CharacterCard.Title}.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(revealCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(revealCoroutine);
                }
            }
            else if (storedResults.Count() == 1) // Otherwise, if only one Title card is revealed:
            {
                // A message is displayed saying there is only one card in the Title Deck.
                revealCoroutine = SendMessage($"There is only 1 Title card in the Title Deck to put under {CharacterCard.Title}.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(revealCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(revealCoroutine);
                }
            }

            // Put revealed cards under Kaargra Warfang.
            foreach (Card card in storedResults)
            {
                // Revealed Titles are played into the location below her character card rather
                // than into normal play.
                revealCoroutine = PlayCard(card, true, null, false, CharacterCard.BelowLocation);
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(revealCoroutine);
                else GameController.ExhaustCoroutine(revealCoroutine);
            }

            // Shuffle the Title Deck and clean up the Revealed pile.
            List<Location> revealed = new List<Location>();
            revealed.Add(TurnTaker.Revealed);
            // Anything left in Revealed returns to the Title Deck, which is then shuffled, so a
            // Title revealed and not placed is not lost.
            revealCoroutine = CleanupCardsAtLocations(revealed, TitleDeck, false, true, false, false, false, true);
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(revealCoroutine);
            else GameController.ExhaustCoroutine(revealCoroutine);

            yield break;
        }

        /// <summary>
        /// Each step rechecks IsFlipped because damage or its responses can destroy her, which
        /// flips her back, and the later steps must then not happen.
        /// </summary>
        private IEnumerator DealEndOfTurnDamageResponse(PhaseChangeAction p)
        {
            // This card deals the hero target with the highest HP {H} melee damage and the hero target with the second highest HP {H - 1} melee damage.
            if (Card.IsFlipped)
            {
                // The count is H for the highest HP hero target. Second highest gets H - 1, so
                // with three heroes that is 3 and 2.
                IEnumerator damageResponse = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, H, DamageType.Melee);
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(damageResponse);
                else GameController.ExhaustCoroutine(damageResponse);
            }
            if (Card.IsFlipped)
            {
                IEnumerator damageResponse = DealDamageToHighestHP(CharacterCard, 2, (Card c) => c.IsHero, H - 1, DamageType.Melee);
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(damageResponse);
                else GameController.ExhaustCoroutine(damageResponse);
            }

            // Play the top card of the villain deck.
            if (Card.IsFlipped)
            {
                IEnumerator playVillainCard = PlayTheTopCardOfTheVillainDeckWithMessageResponse(p);
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(playVillainCard);
                else GameController.ExhaustCoroutine(playVillainCard);
            }
            yield break;
        }

        /// <summary>
        /// Titles are destroyed before the flip, because the flip back rebuilds the side triggers
        /// and removes her as a target.
        /// </summary>
        public override IEnumerator DestroyAttempted(DestroyCardAction action)
        {
            // When Kaargra Warfang is destroyed, if she is flipped, destroy all Title cards beneath her and flip her.
            if (Card.IsFlipped)
            {
                // Only cards under her with IsTitle are taken; other cards below her stay.
                IEnumerable<Card> titles = GetCardsBelowThisCard().Where((Card c) => c.IsTitle);
                IEnumerator destroyCoroutine = DestroyCards(DecisionMaker, (Card c) => titles.Contains(c));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyCoroutine);
                }
                IEnumerator flipCoroutine = FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipCoroutine);
                }
            }
            yield break;
        }

        /// <summary>
        /// The base response runs first, then targetness is set from the new face: flipped means a
        /// 40 HP target, unflipped means not a target.
        /// </summary>
        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            // Call the base version of this method.
            IEnumerator flipCoroutine = base.AfterFlipCardImmediateResponse();
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(flipCoroutine);
            else GameController.ExhaustCoroutine(flipCoroutine);

            // Make Kaargra Warfang a target with 40 HP if this card is now flipped, otherwise remove her as a target.
            if (Card.IsFlipped)
            {
                flipCoroutine = MakeTargettable(CharacterCard, 40);
            }
            else
            {
                flipCoroutine = RemoveTarget(CharacterCard);
            }
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(flipCoroutine);
            else GameController.ExhaustCoroutine(flipCoroutine);
            yield break;
        }

        /// <summary>
        /// Her own defeat is reported as a premature victory. The flipped-side cancel trigger lets
        /// PrematureVictory through, so this result is not blocked by her own rule.
        /// </summary>
        protected override EndingResult GetEndingResultType()
        {
            return EndingResult.PrematureVictory;
        }

        /// <summary>
        /// The message is shown once per game through a card property, but the victory is cancelled
        /// every time.
        /// </summary>
        private IEnumerator CancelWithMessageResponse(GameOverAction go)
        {
            // The heroes cannot win the game while Kaargra Warfang is flipped!
            if (!HasBeenSetToTrueThisGame(HeroesCannotWinMessage))
            {
                IEnumerator messageCoroutine = SendMessage($"The heroes cannot win the game while {CharacterCard.Title} is flipped!", Priority.Critical);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                }
                // The flag is only set for a real action, so a preview does not suppress the later
                // real message.
                SetCardPropertyToTrueIfRealAction(HeroesCannotWinMessage);
            }
            // Cancel that.
            IEnumerator cancelCoroutine = CancelAction(go, true, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cancelCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(cancelCoroutine);
            }
            yield break;
        }

        /// <summary>
        /// Runs in challenge mode for every Gladiator entering play. It places one Title under that
        /// Gladiator, or shows a message if the Title Deck is empty.
        /// </summary>
        private IEnumerator ChallengeModeResponse(CardEntersPlayAction triggerAction)
        {
            // ChallengeMode
            Card gladiator = triggerAction.CardEnteringPlay;
            List<Card> storedResults = new List<Card>();
            IEnumerator revealCoroutine = RevealCards(TitleDeck, 1, storedResults, false, RevealedCardDisplay.None);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(revealCoroutine);
            }

            // If no Title cards are revealed:
            if (storedResults.Count() == 0)
            {
                // A message is displayed saying there are no Title cards in the Title Deck.
                revealCoroutine = SendMessage($"There are no Title cards in the Title Deck to put under {gladiator.Title}.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(revealCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(revealCoroutine);
                }
            }

            // Put revealed cards under the gladiator.
            foreach (Card card in storedResults)
            {
                revealCoroutine = PlayCard(card, true, null, false, gladiator.BelowLocation);
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(revealCoroutine);
                else GameController.ExhaustCoroutine(revealCoroutine);
            }

            // Shuffle the Title Deck and clean up the Revealed pile.
            List<Location> revealed = new List<Location>();
            revealed.Add(TurnTaker.Revealed);
            revealCoroutine = CleanupCardsAtLocations(revealed, TitleDeck, false, true, false, false, false, true);
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(revealCoroutine);
            else GameController.ExhaustCoroutine(revealCoroutine);

            yield break;
        }

        // Helper methods:
        private TokenPool BloodswornFavorPool { get { return TurnTaker.FindCard("CrowdsFavor").FindTokenPool(TokenPool.BloodswornFavorPoolIdentifier); } }
        /// <summary>
        /// Both helpers look cards up by identifier on every access. The favor pool is held on the
        /// CrowdsFavor card, not on her.
        /// </summary>
        private Location TitleDeck { get { return TurnTaker.FindSubDeck("TitleDeck"); } }
    }
}
