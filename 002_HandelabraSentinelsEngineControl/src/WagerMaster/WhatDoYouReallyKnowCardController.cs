/*
 * Moves hero cards into the villain deck and punishes them when they surface on top. At the end of
 * its turn taker's turn, heroes with cards in their deck are selected. Each selected hero has its
 * top card moved into the villain deck, which is then shuffled. A trigger checks after every game
 * action whether a hero-owned card is on top of the villain deck. If so, the card is announced and
 * sent to its owner's trash, and 4 psychic damage follows. The static _heroCards list marks cards
 * already being handled so the trigger does not fire again for them mid-response.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class WhatDoYouReallyKnowCardController : CardController
    {
        /// <summary>
        /// Because the list is static, it is shared by every instance of this controller. Entries
        /// are added when a response starts and removed when it ends.
        /// </summary>
        private static List<Card> _heroCards = new List<Card>();

        public WhatDoYouReallyKnowCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // This registration pairs with AskIfCardIsIndestructible below, which protects only
            // this card.
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            base.SpecialStringMaker.ShowListOfCardsAtLocation(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsHero, "hero", true, false, null, null), null);
        }

        public override void AddTriggers()
        {
            // Runs once at the end of this card's turn taker's turn and hands the hero selection
            // to ShuffleTopCardsResponse.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.ShuffleTopCardsResponse), TriggerType.ShuffleCards, null);
            // The trigger runs after any GameAction at all, so the top of the villain deck is
            // rechecked continuously, not only after moves or shuffles.
            base.AddTrigger<GameAction>((GameAction ga) => this.IsHeroCardOnTopOfVillainDeck(ga), new Func<GameAction, IEnumerator>(this.ReturnCardAndDealDamageResponse), TriggerType.Hidden, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator ShuffleTopCardsResponse(PhaseChangeAction p)
        {
            // Only heroes that are still active and have a non-empty deck are offered, and each
            // selected hero is handled by MoveAndShuffle.
            IEnumerator coroutine = this.SelectTurnTakersAndDoAction(this.DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame && tt.Deck.HasCards, "heroes with cards in their deck"), SelectionType.ShuffleTopCardOfDeckIntoVillainDeck, new Func<TurnTaker, IEnumerator>(this.MoveAndShuffle), null, false, null, null, true, null, null, null);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator MoveAndShuffle(TurnTaker hero)
        {
            // A null top card skips both the move and the shuffle.
            Card card = hero.Deck.TopCard;
            if (card != null)
            {
                // The card goes into the villain deck. The shuffle that follows puts it at a
                // random spot, so it may land on top and fire the trigger.
                IEnumerator coroutine = this.MoveCard(card, this.TurnTaker.Deck, true, false, false, true, true, null, null, null, false, false, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // The villain deck is shuffled once for each moved card, inside the per-hero step,
                // not once after all heroes.
                coroutine = this.ShuffleDeck(this.DecisionMaker, this.TurnTaker, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Only this card is reported indestructible; every other card gets false.
        /// </summary>
        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == base.Card;
        }

        private bool IsHeroCardOnTopOfVillainDeck(GameAction action)
        {
            Card top = GetTopCard(action);
            // Fires only for a hero-owned top card that is not already being handled. A null top,
            // from an empty deck, never fires.
            if(top != null && top.Owner.IsHero && !_heroCards.Contains(top))
                return true;
            return false;
        }

        /// <summary>
        /// Normally returns the deck's top card. During a villain's PlayCardAction with at least 2
        /// cards in the deck, the second card is returned instead. For example, deck [X, Y] during
        /// such a play gives Y.
        /// </summary>
        private Card GetTopCard(GameAction action)
        {
            Card top = this.TurnTaker.Deck.TopCard;
            //make sure we check for playCardActions where the playCards action is for a villain from the villainPlayCardStrategy
            //and the top card is not a villain card
            if (action is PlayCardAction && (action as PlayCardAction).TurnTakerController.IsVillain && this.TurnTaker.Deck.Cards.Count() >= 2)
            {
                // GetTopCards(2) lists the top two cards, and index 1 is the second from the top.
                top = this.TurnTaker.Deck.GetTopCards(2).ElementAt(1);
            }
            return top;
        }

        private IEnumerator ReturnCardAndDealDamageResponse(GameAction action)
        {
            // Rereads the top card with the same rule the trigger used, so the response handles
            // the card that matched.
            Card top = GetTopCard(action);
            // Marking the card first keeps the trigger from firing again for it while the
            // following steps run.
            _heroCards.Add(top);

            //message, move card to hero trash, deal damage to a hero, the end
            IEnumerator coroutine = this.SendMessage(top.Title + " is on the top of " + this.TurnTaker.Deck.GetFriendlyName() + "! " + base.Card.Title + " moves it to " + top.Owner.Name + "'s trash.", Priority.Medium, new Card[]{top}, false);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Sends the card to its owner's trash rather than back into any deck.
            coroutine = this.MoveCard(top, top.Owner.Trash, false, false, false, true, false, null, TurnTaker, null, false, false, false);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            List<Card> storedCharacter = new List<Card>();

            //have a character deal 4 psychic damage to another character
            coroutine = this.FindCharacterCardToTakeDamage(top.Owner, storedCharacter, base.CharacterCard, 4, DamageType.Psychic);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // If no character card was stored, no damage is dealt and only the move has happened.
            Card selectedCharacter = storedCharacter.FirstOrDefault();
            if (selectedCharacter != null)
            {
                coroutine = this.DealDamage(base.CharacterCard, selectedCharacter, 4, DamageType.Psychic, false, false, false, null, null, null);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            // Unmarks the card once it is handled. By now it sits in a trash, so the top-of-deck
            // check no longer sees it.
            _heroCards.Remove(top);
        }
    }
}
