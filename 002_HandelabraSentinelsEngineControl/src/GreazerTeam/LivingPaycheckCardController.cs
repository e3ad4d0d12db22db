/*
 * An indestructible card placed in the play area of the owner of the hero target with the highest
 * HP. Other team cards locate it to learn which hero's play area to hit. After a character card of
 * the hero holding it flips, it may flip this team's character card. That happens only when that
 * hero is no longer active and at least one hero character card is still neither incapacitated nor
 * out of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class LivingPaycheckCardController : CardController
    {
        public LivingPaycheckCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            List<Card> storedResults = new List<Card>();
            // The highest-HP hero target may be a non-character card; its owner's play area is
            // used either way.
            IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsHero, storedResults);
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            } else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Card card = storedResults.FirstOrDefault<Card>();

            // With no hero target, or with no list from the caller, no destination is proposed.
            if(card != null && destination != null)
            {
                destination.Add(new MoveCardDestination(card.Owner.PlayArea, false, true, false));
            }
            yield break;
        }
        public override void AddTriggers()
        {
            // The three checks read this card's current location, so the trigger follows whichever
            // hero's play area holds the card at that moment.
            this.AddTrigger<FlipCardAction>((FlipCardAction fc) => FindCardsWhere((Card c) => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame).Count() > 0 && !this.IsTurnTakerActiveInThisGame(base.Card.Location.OwnerName) && fc.CardToFlip.TurnTaker == this.Card.Location.OwnerTurnTaker && fc.CardToFlip.Card.IsCharacter, (FlipCardAction fc) => this.ContractIncappedResponse(fc), TriggerType.FlipCard, TriggerTiming.After);
        }
        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == base.Card;
        }
        private IEnumerator ContractIncappedResponse(FlipCardAction fc)
        {
            // If no hero character card is active, a defeat message is sent first; the flip below
            // happens in either case.
            if(this.FindCardsWhere((Card c) => c.IsActive && c.IsHeroCharacterCard).Count() == 0)
            {
                IEnumerator messageE = this.SendMessage("All heroes are incapacitated. The heroes have been defeated!", Priority.Critical);
                if(UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageE);
                } else
                {
                    this.GameController.ExhaustCoroutine(messageE);
                    yield return null;
                }
            }
            // Flips the character card of this card's own turn taker, which switches it to its
            // other side.
            IEnumerator coroutine = this.FlipCard(this.CharacterCard, false, false);
            if(UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            } else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
