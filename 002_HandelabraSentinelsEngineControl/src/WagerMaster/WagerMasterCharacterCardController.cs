/*
 * Drives a two-sided villain whose side decides its triggers. Face up, it flips once two or more
 * face-down villain cards are in play at the start of its turn. At the end of that turn it returns
 * hero non-character cards in play to hands, one per face-down villain card. Flipped, it turns one
 * face-down villain card face up each turn and deals non-villain targets damage. It flips back
 * once no face-down villain cards remain. Flipping to that side flips face-up conditions, while
 * _flipping holds off the flip-back check. AskIfCardIsIndestructible protects face-up conditions
 * always and other face-down villain cards while the character is face up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class WagerMasterCharacterCardController : VillainCharacterCardController
    {
		/// <summary>
		/// True only while AfterFlipCardImmediateResponse flips conditions. During that batch the
		/// back-side trigger that flips this card when no face-down villain cards exist must not
		/// fire, since the count can still be zero mid-batch.
		/// </summary>
		private bool _flipping;

        public WagerMasterCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The face-down villain count is shown on both sides because both sides' triggers read
            // it.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(GetFaceDownVillainCardsCriteria(), "face-down villain", true, false, null, null), () => true);
            if (IsGameAdvanced)
            {
                // The hero ongoing count is shown only while flipped, matching the advanced
                // back-side HP gain that is based on it.
                SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((c) => c.IsHero && c.IsOngoing, "hero ongoing", true, false, null, null), () => true).Condition = () => Card.IsFlipped;
            }
            // Registration makes the engine consult AskIfCardIsIndestructible for every card.
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();
            // In challenge games, each time a condition card is flipped face down, every card
            // matching IsHero deals itself 1 psychic damage.
            if (IsGameChallenge)
            {
                Func<FlipCardAction, bool> challengeCriteria = (FlipCardAction f) => f.ToFaceDown && f.CardToFlip.Card.DoKeywordsContain("condition");
                AddTrigger<FlipCardAction>(challengeCriteria, ChallengeModeResponse, new TriggerType[] { TriggerType.FlipCard, TriggerType.DealDamage }, TriggerTiming.After);
            }
        }

        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // With only one face-down villain card in play at the start of its turn, the
                // character stays face up.
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => FlipCard(this), TriggerType.FlipCard, (PhaseChangeAction p) => FindCardsWhere(GetFaceDownVillainCardsCriteria()).Count() >= 2));
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PutHeroCardsBackInHands, TriggerType.MoveCard));

                if (IsGameAdvanced)
                {
                    // Advanced face-up side reduces each hit on the character card by 2.
                    AddSideTrigger(AddReduceDamageTrigger((c) => c == CharacterCard, 2));
                }
            }
            else
            {
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlipRandomCardFaceUp, new TriggerType[] { TriggerType.ShuffleCards, TriggerType.FlipCard }));
                // Fires after any action once the back side sees zero face-down villain cards,
                // flipping the character to its face-up side, except while _flipping is set.
                AddSideTrigger(AddTrigger<GameAction>((ga) => !_flipping && FindCardsWhere(GetFaceDownVillainCardsCriteria()).Count() == 0, (ga) => FlipCard(this), TriggerType.FlipCard, TriggerTiming.After));
                // Each non-villain target takes 2 energy damage from the character card at the end
                // of its turn.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (p) => DealDamage(CharacterCard, (c) => !c.IsVillain, 2, DamageType.Energy), TriggerType.DealDamage));
                if(IsGameAdvanced)
                {
                    AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (p) =>
                    {
                        // Amount is computed when applied: hero ongoings in play plus one, so 3
                        // ongoings heal 4 HP and none heals 1.
                        return GainHP(CharacterCard, () => FindCardsWhere((c) => c.IsInPlayAndHasGameText && c.IsHero && c.IsOngoing).Count() + 1);
                    }, TriggerType.GainHP));
                }
            }
            // Added outside the side check, so both sides carry the destroyed-means-defeated
            // triggers.
            AddDefeatedIfDestroyedTriggers(false);
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Checks the given card's state: any face-up condition is indestructible whichever
            // side this character shows.
            if (!card.IsFlipped && card.IsCondition) return true;
            // While this character is face up, every other face-down villain card is
            // indestructible; once it flips, they can be destroyed.
            if (!Card.IsFlipped && card != Card && card.IsVillain && card.IsFlipped) return true;
            return false;
        }

        /// <summary>
        /// Returns as many hero non-character cards as there are face-down villain cards; with 3
        /// face-down, 3 hero cards are selected to go back to hands.
        /// </summary>
        public IEnumerator PutHeroCardsBackInHands(PhaseChangeAction p)
        {
            Func<Card, bool> criteria = GetFaceDownVillainCardsCriteria();
            IEnumerable<Card> faceDownCards = FindCardsWhere(criteria);
            if (faceDownCards.Count() > 0)
            {
                IEnumerator coroutine = SelectAndReturnCardsToPlayersHands(DecisionMaker, null, new LinqCardCriteria((c) => c.IsInPlay && c.IsHero && !c.IsCharacter, "hero"), false, null, null, () => faceDownCards.Count());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                // With no face-down villain cards nothing is returned, and the low-priority
                // message explains why.
                IEnumerator coroutine = SendMessage("There are no face-down villain cards in play.", Priority.Low);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        public IEnumerator FlipRandomCardFaceUp(PhaseChangeAction p)
        {
            List<ShuffleCardsInPlayAreaAction> storedResults = new List<ShuffleCardsInPlayAreaAction>();
            // Only face-down villain cards in this turn taker's play area are shuffled;
            // storedResults exposes the new order.
            IEnumerator coroutine = ShuffleCardsInPlayArea(TurnTakerController, new LinqCardCriteria(GetFaceDownVillainCardsCriteria(), "face-down villain", true, false, null, null), storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            ShuffleCardsInPlayAreaAction result = storedResults.FirstOrDefault();
            if (result != null)
            {
                // The shuffled card with the lowest PlayIndex is treated as the top; cards without
                // a PlayIndex are skipped, and if nothing was shuffled, nothing flips.
                Card topCard = result.ShuffledCards.Where((c) => c.PlayIndex != null).OrderBy((c) => c.PlayIndex.Value).FirstOrDefault();
                if (topCard != null)
                {
                    coroutine = FlipCard(topCard);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// A fresh predicate each call: in play, face-down, non-character and villain, shared by
        /// the counts, triggers and shuffle.
        /// </summary>
        private Func<Card, bool> GetFaceDownVillainCardsCriteria()
        {
            return (c) => c.IsInPlay && c.IsFaceDownNonCharacter && c.IsVillain;
        }

		/// <summary>
		/// Runs the base flip handling first, then adds the condition flip for the back side.
		/// </summary>
		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			IEnumerator coroutine = base.AfterFlipCardImmediateResponse();
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			
			// IsFlipped reflects the state after the flip, so this only runs when turning to the
			// back side, not when flipping back.
			if (Card.IsFlipped)
			{
				_flipping = true;
				// Conditions in play, with game text and face up, are the candidates; flipping
				// them face down creates the face-down villain cards the back side later works
				// through.
				coroutine = FlipCards(DecisionMaker, new LinqCardCriteria(
					(Card c) => c.IsInPlayAndHasGameText && c.IsCondition && !c.IsFlipped,
					"condition"
				));
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// Cleared after the batch so the flip-back trigger can react to later actions.
				_flipping = false;
			}
		}

        #region ChallengeMode
        private IEnumerator ChallengeModeResponse(FlipCardAction action)
        {
            IEnumerator coroutine = DealDamageToSelf((c) => c.IsHero, 1, DamageType.Psychic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
        #endregion
    }
}
