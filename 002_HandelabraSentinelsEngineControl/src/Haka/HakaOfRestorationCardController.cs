/*
 * Three one-shot cards share one routine: draw two cards, then discard one or more cards from
 * hand, and report how many were discarded. Each subclass passes in a List<int> of its own and,
 * after the routine finishes, reads the first entry. It turns that count into healing for the
 * character card, a one-use reduction of damage the card takes, or a one-use increase of damage it
 * deals. If the hand is empty after drawing, nothing is added to the list, and each subclass only
 * posts a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
    /// <summary>
    /// Abstract base holding the shared draw-and-discard step; Play is left to each subclass.
    /// </summary>
    public abstract class HakaOfBaseCardController : CardController
    {
        public HakaOfBaseCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Registered in the constructor so the hand size is shown on every subclass card,
            // since their effects scale with cards discarded from hand.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(HeroTurnTaker.Hand);
        }

        /// <summary>
        /// Draws, then discards, and appends at most one number to storedResults: the count of
        /// cards discarded. Callers supply the list and must read it only after this coroutine has
        /// completed.
        /// </summary>
        protected IEnumerator DrawTwoCardsAndDiscardOneOrMoreCards(List<int> storedResults)
        {
            //Draw two cards
            IEnumerator drawCoroutine = this.DrawCards(this.HeroTurnTakerController, 2, false);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }

            //Discard one or more cards
            if (this.HeroTurnTakerController.HasCardsInHand)
            {
                List<DiscardCardAction> storedResultsDiscard = new List<DiscardCardAction>();
                // Each discard made here is recorded in storedResultsDiscard so it can be counted
                // below.
                IEnumerator discardCoroutine = this.SelectAndDiscardCards(this.HeroTurnTakerController, null, false, 1, storedResultsDiscard);

                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(discardCoroutine);
                    yield return null;
                }

                // Only the number is passed back: three recorded discards add 3. The list gets one
                // entry per call at most.
                storedResults.Add(GetNumberOfCardsDiscarded(storedResultsDiscard));
            }
            else
            {
                //"Haka has no cards in his hand to discard."
                IEnumerator messageCoroutine = GameController.SendMessageAction("Haka has no cards in his hand to discard.", Priority.High, GetCardSource(), null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }

                Log.Debug("Haka has no cards in his hand to discard.");
            }
        }
    }

	public class HakaOfRestorationCardController : HakaOfBaseCardController
	{
		public HakaOfRestorationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            List<int> discardedCards = new List<int>();
            IEnumerator drawDiscardCoroutine = DrawTwoCardsAndDiscardOneOrMoreCards(discardedCards);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawDiscardCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawDiscardCoroutine);
                yield return null;
            }

            //{Haka} regains 1 HP for every card discarded this way.
            if (discardedCards.Count() > 0)
            {
                IEnumerator gainCoroutine = GainHP(CharacterCard, discardedCards.First());
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(gainCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(gainCoroutine);
                    yield return null;
                }
            }
            else
            {
                //"Haka does not regain any HP from Haka of Restoration."
                IEnumerator messageCoroutine = GameController.SendMessageAction("Haka does not regain any HP from Haka of Restoration.", Priority.Medium, GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }

                Log.Debug("Haka does not regain any HP from Haka of Restoration.");
            }
        }
	}

    /// <summary>
    /// Play gives the character card a one-use reduction, twice the discard count, on the next
    /// damage it takes.
    /// </summary>
    public class HakaOfShieldingCardController : HakaOfBaseCardController
	{
		public HakaOfShieldingCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            List<int> discardedCards = new List<int>();
            IEnumerator drawDiscardCoroutine = DrawTwoCardsAndDiscardOneOrMoreCards(discardedCards);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawDiscardCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawDiscardCoroutine);
                yield return null;
            }

            //{Haka}'s next damage is reduced by 2 times the number of cards discarded this way.
            if (discardedCards.Count() > 0)
            {
                // The amount is doubled: discarding 3 cards gives a reduction of 6.
                ReduceDamageStatusEffect reduce = new ReduceDamageStatusEffect(2 * discardedCards.First());
                // TargetCriteria limits the effect to damage dealt to the character card.
                // NumberOfUses of 1 spends it on that one hit, and the destroyed-card expiry
                // removes it if the character card is destroyed first.
                reduce.TargetCriteria.IsSpecificCard = this.CharacterCard;
                reduce.NumberOfUses = 1;
                reduce.CardDestroyedExpiryCriteria.Card = this.CharacterCard;
                IEnumerator applyCoroutine = base.AddStatusEffect(reduce);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(applyCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(applyCoroutine);
                    yield return null;
                }
            }
            else
            {
                IEnumerator messageCoroutine = GameController.SendMessageAction("Haka's next damage is not reduced by Haka of Shielding.", Priority.Medium, GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }

                Log.Debug("Haka's next damage is not reduced by Haka of Shielding.");
            }
        }
	}

    /// <summary>
    /// Play gives the character card a one-use increase, equal to the discard count, on the next
    /// damage it deals.
    /// </summary>
    public class HakaOfBattleCardController : HakaOfBaseCardController
	{
		public HakaOfBattleCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            List<int> discardedCards = new List<int>();
            IEnumerator drawDiscardCoroutine = DrawTwoCardsAndDiscardOneOrMoreCards(discardedCards);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawDiscardCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawDiscardCoroutine);
                yield return null;
            }

            //{Haka}'s next damage is increased by 1 for each card discarded this way.
            if (discardedCards.Count() > 0)
            {
                // Unlike the shielding card, the count is not doubled: 3 discards add 3 to the
                // next damage.
                IncreaseDamageStatusEffect reduce = new IncreaseDamageStatusEffect(discardedCards.First());
                // SourceCriteria rather than TargetCriteria, so this boosts damage the character
                // card deals; it is spent after one use and dropped if the card is destroyed.
                reduce.SourceCriteria.IsSpecificCard = this.CharacterCard;
                reduce.NumberOfUses = 1;
                reduce.CardDestroyedExpiryCriteria.Card = this.CharacterCard;
                IEnumerator applyCoroutine = base.AddStatusEffect(reduce);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(applyCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(applyCoroutine);
                    yield return null;
                }
            }
            else
            {
                IEnumerator messageCoroutine = GameController.SendMessageAction("Haka's damage is not increased by Haka of Battle.", Priority.Medium, GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }

                Log.Debug("Haka's damage is not increased by Haka of Battle.");
            }
        }
	}
}
