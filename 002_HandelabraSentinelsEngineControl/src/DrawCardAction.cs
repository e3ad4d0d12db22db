/*
 * Draws one card for a hero turn taker. DoActionOnSuccess refuses for incapacitated or out-of-game
 * heroes and shuffles the trash into an empty deck first. If both deck and trash are empty it
 * sends a message; otherwise it journals the draw and stores the card returned by
 * HeroTurnTaker.DrawCard in DrawnCard. FakeSuccess fills DrawnCard with a predicted card without
 * moving anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class DrawCardAction : GameAction
    {
        public DrawCardAction(GameController gameController, HeroTurnTaker hero)
            : base(gameController)
        {
            HeroTurnTaker = hero;
        }

        public DrawCardAction(CardSource cardSource, HeroTurnTaker hero)
            : this(cardSource.GameController, hero)
        {
            CardSource = cardSource;
        }

        /// <summary>
        /// Read live from the deck top, so it names a different card once the draw or a shuffle has
        /// happened.
        /// </summary>
        public Card CardToDraw { get { return HeroTurnTaker.Deck.TopCard; } }
        public Card DrawnCard { get; private set; }
        public HeroTurnTaker HeroTurnTaker { get; set; }

        public override bool WillDrawCards { get { return true; } }
        /// <summary>
        /// False for an incapacitated hero, for an empty deck and trash, or before the action has
        /// run.
        /// </summary>
        public bool DidDrawCard { get {return DrawnCard != null; } }

        public override string ToString()
        {
            string drawnCard = (DrawnCard == null ? "null" : DrawnCard.Definition.Title);
            return string.Format("[DrawCardAction: Player={0}, DrawnCard={1}]", HeroTurnTaker.Name, drawnCard);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            if (HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                Log.Debug(HeroTurnTaker.Name + " is incapacitated and cannot draw cards.");
            }
            else
            {
                bool shuffledTrashIntoDeck = false;
                // Shuffling happens at most once per draw; the second check below decides whether
                // anything is left to draw.
                if ( HeroTurnTaker.Deck.Cards.Count() == 0)
                {
                    // The deck is empty, shuffle the deck and try again
                    IEnumerator coroutine = GameController.ShuffleTrashIntoDeck(GameController.FindHeroTurnTakerController(HeroTurnTaker), cardSource: CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }

                    // Passed to the journal so the record shows that this draw followed a trash
                    // reshuffle.
                    shuffledTrashIntoDeck = true;
                }

                if ( HeroTurnTaker.Deck.Cards.Count() == 0)
                {
                    // If shuffling the trash into the deck did nothing, fail to draw
                    IEnumerator coroutine = GameController.SendMessageAction("There are no more cards left in " + HeroTurnTaker.Name + "'s deck, nor their trash. No card will be drawn.", Priority.High, CardSource, null, true);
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
                    // Null when no card requested the draw; the value is handed to both the
                    // journal and DrawCard.
                    Card requetingCard = CardSource == null ? null : CardSource.Card;

                    // Must come before DrawCard, because CardToDraw reads the deck top and would
                    // name the next card once this one is drawn.
                    GameController.Game.Journal.RecordDrawCard(HeroTurnTaker, CardToDraw, shuffledTrashIntoDeck, requetingCard);
                    DrawnCard = HeroTurnTaker.DrawCard(requetingCard);
                    Log.Debug(LogName.Custom5, string.Format("{0} draws {1}.",HeroTurnTaker.Name, DrawnCard.Title));
                }
            }
            yield return null;
        }

        /// <summary>
        /// Predicts DrawnCard without moving cards. It is null for an incapacitated hero or when
        /// deck and trash are both empty, and the deck top when the deck has cards. When only the
        /// trash has cards it is the trash top, as an estimate, since the real draw would shuffle
        /// the trash first.
        /// </summary>
        public void FakeSuccess()
        {
            if ( HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                DrawnCard = null;
            }
            else if (HeroTurnTaker.Deck.IsEmpty)
            {
                if (HeroTurnTaker.Trash.IsEmpty)
                {
                    DrawnCard = null;
                }
                else
                {
                    DrawnCard = HeroTurnTaker.Trash.TopCard;
                }
            }
            else
            {
                DrawnCard = HeroTurnTaker.Deck.TopCard;
            }
        }

        /// <summary>
        /// Only a draw with a card source can count: the first predicate is tested on the owner of
        /// the source card and the second on the drawing hero. A draw with no source returns false
        /// rather than null.
        /// </summary>
        public override bool? DoesFirstTurnTakerAffectSecondTurnTaker(Func<TurnTaker, bool> first, Func<TurnTaker, bool> second)
        {
            bool result = false;

            if (CardSource != null)
            {
                return first(CardSource.Card.Owner) && second(HeroTurnTaker);
            }

            return result;
        }
    }
}
