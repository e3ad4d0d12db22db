using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AmbuscadeTeam
{
	/// <summary>
	/// Team villain whose cards are removed from the game at the end, apart from in-play nemesis
	/// cards while a villain character is still active.
	/// </summary>
	public class AmbuscadeTeamCharacterCardController : VillainTeamCharacterCardController
	{

        //==============================================================
        // dead control
        //==============================================================

        public AmbuscadeTeamCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
            //for card in play
            SpecialStringMaker
                .ShowListOfCardsInPlay(
                    new LinqCardCriteria((c) => c.IsTarget && 
                        c.NextToLocation.Cards.Any((Card s)=>s.IsSnare), 
                        "targets with snare cards next to them", false), null);
        }

        //==============================================================
        // nemesis remove from game at end of game
        //==============================================================

        /// <summary>
        /// AT end of game, cards are removed from the game, except Nemesis cards in play.
        /// </summary>
        protected override IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            //check if a villain character card is still active
            if (base.FindCardsWhere((Card c) => c.IsVillainCharacterCard && !c.IsIncapacitatedOrOutOfGame).Count() > 0)
            {
                
                //filter, making sure anything that shouldn't move isn't moved
                cards = cards.Where((Card c) => !c.IsCharacter && !(c.IsNemesis && c.Location.IsInPlay) && !c.Location.IsOffToTheSide);

                // A bulk move does not stop at indestructible cards, so they go out of game too.
                IEnumerator moveCards = BulkMoveCards(cards, base.TurnTakerControllerWithoutReplacements.TurnTaker.OutOfGame);
                Log.Debug("All of " + base.TurnTakerControllerWithoutReplacements.Name + "'s cards are removed from the game except in play Nemesis cards.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveCards);
                    yield return null;
                }
            }
            else
            {
                // With no active villain character left, the standard removal applies to every
                // card, nemesis cards included.
                IEnumerator baseRemoveCards = base.RemoveCardsFromGame(cards);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(baseRemoveCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(baseRemoveCards);
                    yield return null;
                }
            }
        }

        //==============================================================
        // snare card interations
        //==============================================================

        public override void AddSideTriggers()
        {
            //don't add these if the card is flipped
            if (!this.Card.IsFlipped)
            {
                //at end of turn, deal melee damage to all hearos with snares next to them
                AddSideTrigger(base.AddEndOfTurnTrigger(tt => tt == TurnTaker, EndTurnSnareHandlingResponse, TriggerType.DealDamage));

                //when this card stops being a target while another villain character card is active, play the remaining nemesis cards
                base.AddTrigger(
                    (RemoveTargetAction rt) => rt.CardToRemoveTarget == Card && FindCardsWhere((Card c) => c.IsVillainCharacterCard && !c.IsIncapacitatedOrOutOfGame).Count() > 1,
                    FlipNemesisPlayResponse,
                    TriggerType.FlipCard,
                    TriggerTiming.Before);

            }
            else
            {
                //when the nemesis destructs, remove it from the game
                AddSideTrigger(base.AddTrigger(
                    (DestroyCardAction d) => d.CardToDestroy.Card.Location.IsPlayAreaOf(TurnTaker) && d.CardToDestroy.Card.IsNemesis,
                    RemoveNemesisFromGameResponse,
                    TriggerType.RemoveFromGame,
                    TriggerTiming.Before));

            }


        }

        /// <summary>
        /// Hits every target with a snare next to it for 3 melee; if nothing was dealt, the top
        /// villain card is played.
        /// </summary>
        private IEnumerator EndTurnSnareHandlingResponse(PhaseChangeAction p)
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();

            //deal damage, record storedResults
            IEnumerator damageCoroutine = DealDamage(this.CharacterCard, (Card c) => c.NextToLocation.Cards.Any((Card s) => s.IsSnare), 3, DamageType.Melee, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }

            //if the did not deal damage
            if (!DidDealDamage(storedResults))
            {
                //say that we didn't deal damage
                IEnumerator messageCoroutine = SendMessage(string.Format("No damage was dealt, so {0} plays the top card of the villain deck.", Card.Title), Priority.Medium, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }

                //play the top card of the villain deck
                IEnumerator playCoroutine = PlayTopCardOfDeck(base.TurnTakerController, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(playCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(playCoroutine);
                    yield return null;
                }

            }

            yield break;
        }

        //==============================================================
        // flip nemesis
        //==============================================================

        private IEnumerator FlipNemesisPlayResponse(GameAction ga)
        {
            //send message about playing the nemesis cards
            IEnumerator messageCoroutine = SendMessage(TurnTaker.Name + " plays all remaining nemesis cards from their deck.", Priority.Medium, null, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(messageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(messageCoroutine);
                yield return null;
            }

            //search the deck to play and discard cards
            IEnumerator deckSearchCoroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, TurnTaker.Deck.NumberOfCards, new LinqCardCriteria((Card c) => c.IsNemesis, "nemesis", true));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(deckSearchCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(deckSearchCoroutine);
                yield return null;
            }

            yield break;
        }
        
        //==============================================================
        // display nemesis remove from game
        //==============================================================

        private IEnumerator RemoveNemesisFromGameResponse(DestroyCardAction d)
        {   
            // If the card can't be moved out of the game, the destroy goes ahead as usual.
            if (d.CardToDestroy.CanBeMovedOutOfGame)
            {
                //cancel the destroy action
                IEnumerator cancelCoroutine = CancelAction(d, showOutput : false);

                //move the card out of the game
                IEnumerator moveCoroutine = MoveCard(d.CardToDestroy.Card, d.CardToDestroy.TurnTaker.OutOfGame, showMessage: false);

                //say what happened
                IEnumerator messageCoroutine = SendMessage(Card.Title + " removes " + d.CardToDestroy.Card.Title + " from the game!", Priority.Medium, new Card[] { d.CardToDestroy.Card });

                // The order matters: cancel the destruction first, then move the card, then
                // announce it.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(cancelCoroutine);
                    yield return GameController.StartCoroutine(moveCoroutine);
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(cancelCoroutine);
                    GameController.ExhaustCoroutine(moveCoroutine);
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }
            }
            yield break;
        }   
	}
}
