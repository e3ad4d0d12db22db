/*
 * Game action that brings an incapacitated hero back. For each of the hero's character cards,
 * found by the card itself or its shared identifier, it flips the card face up, makes it a target
 * at the given hit points and enters it into play. The first card whose hero was incapacitated
 * also collects the hero's non-character cards into the deck, shuffles it, moves cards to hand and
 * restores turn phases. A temporary hidden trigger stops triggers from responding to this action's
 * own steps while the first card is set up.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class UnincapacitateHeroAction : GameAction
    {
        public UnincapacitateHeroAction(GameController gameController, CardController heroCharacterCard, int setHP, int? putCardsInHand)
            : base(gameController)
        {
            HeroCharacterCard = heroCharacterCard;
            SetToHitPoints = setHP;
            // Taken from the card definition; may be null, in which case SetToHitPoints is used
            // later as the maximum.
            MaximumHitPoints = heroCharacterCard.Card.Definition.HitPoints;
            PutCardsInHand = putCardsInHand;
        }

        public UnincapacitateHeroAction(CardSource cardSource, CardController heroCharacterCard, int setHP, int? putCardsInHand)
            : this(cardSource.GameController, heroCharacterCard, setHP, putCardsInHand)
        {
            CardSource = cardSource;
        }

        public CardController HeroCharacterCard { get; private set; }
        public int SetToHitPoints { get; private set; }
        public int? PutCardsInHand { get; private set; }
        public int? MaximumHitPoints { get; private set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            // create a trigger to cancel incoming game actions
            var cancelTrigger = new Trigger<GameAction>(GameController, (GameAction a) => !(a is FlipCardAction) && a.CardSource == CardSource, (GameAction a) =>
            {
                // Every action carrying this CardSource except a FlipCardAction gets
                // AllowTriggersToRespond set to false; the response itself does nothing.
                a.AllowTriggersToRespond = false;
                return GameController.DoNothing();
            }, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.Before, CardSource);

            // RemoveTrigger runs at the end of every loop pass, so the trigger is in place only
            // during the first character card's steps.
            GameController.AddTrigger(cancelTrigger);

            var hero = GameController.FindTurnTakerController(HeroCharacterCard.Card.Owner);
            // Read once before the loop and cleared after the first card, so the deck reset, move
            // to hand and phase update happen at most once even with several character cards.
            var wasIncapacitated = hero.IsIncapacitated;

            // make every hero character in play targettable
            var characterCardsList = GameController.FindCardControllersWhere(c =>
                c == HeroCharacterCard.Card ||
                (HeroCharacterCard.Card.SharedIdentifier != null && c.SharedIdentifier == HeroCharacterCard.Card.SharedIdentifier)
            );
            foreach (var card in characterCardsList)
            {
                IEnumerator e;

                // flip card if it was flipped
                if (card.Card.IsFlipped)
                {
                    e = GameController.FlipCard(card, false, false, null, null, CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    // The controller's triggers are added only after the flip has finished.
                    card.AddAllTriggers();
                }

                // targettable everything
                if (!card.Card.IsTarget)
                {
                    // With no definition hit points and setHP 10, the card becomes a target at 10
                    // of 10; with definition HP 29 it becomes 10 of 29. The fallback is stored, so
                    // later cards reuse it.
                    if (MaximumHitPoints == null)
                    {
                        MaximumHitPoints = SetToHitPoints;
                    }

                    e = GameController.MakeTargettable(card.Card, MaximumHitPoints.Value, SetToHitPoints, CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }

                // this was incapacitated, re-setup
                if (wasIncapacitated && card.Card.IsTarget)
                {
                    // shuffle turn taker's deck
                    var belowCards = GameController.FindCardsWhere(c => c.Owner == hero.TurnTaker && !c.IsCharacter && !c.Location.IsOffToTheSide);
                    e = GameController.BulkMoveCards(card.TurnTakerController, belowCards, hero.TurnTaker.Deck);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }

                    e = GameController.ShuffleCards(hero.TurnTaker.Deck, CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }

                // draw 2
                if (wasIncapacitated)
                {
                    // When a value is given, that many cards from the top of the deck go to hand.
                    if (PutCardsInHand != null)
                    {
                        // This runs even when the deck reset above was skipped because the card
                        // did not become a target; a null PutCardsInHand moves no cards.
                        e = GameController.BulkMoveCards(card.TurnTakerController, hero.TurnTaker.Deck.GetTopCards(PutCardsInHand.Value), hero.ToHero().HeroTurnTaker.Hand, cardSource: CardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                }

                // set hero's phases
                if (wasIncapacitated)
                {
                    // Restores the hero's turn phases once it is no longer incapacitated.
                    e = GameController.UpdateTurnPhasesForTurnTaker(card.HeroTurnTakerController, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }

                // this is no longer the incapacitated hero controller, set the flag to false
                if (wasIncapacitated)
                {
                    wasIncapacitated = false;
                }

                GameController.RemoveTrigger(cancelTrigger);

                // now handle the character entering play as normal
                if (card.Card.Location.IsInPlay)
                {
                    e = GameController.TargetEntersPlay(card.Card, CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
            }
        }
    }
}
