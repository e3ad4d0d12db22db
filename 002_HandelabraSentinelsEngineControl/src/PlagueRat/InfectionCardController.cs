/*
 * Attaches an infection to an uninfected active hero and makes that hero's infected character
 * cards hurt themselves at the start of its turn. DeterminePlayLocation picks the destination and
 * records in _foundHero whether a hero was found. Play reads that flag: when no uninfected hero
 * exists, it runs the fallback, which may play the top villain card, and destroys this card if it
 * is still in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class InfectionCardController : CardController
    {
        /// <summary>
        /// Set by DeterminePlayLocation, then read and cleared by Play; true means this card was
        /// sent next to a hero.
        /// </summary>
        private bool _foundHero = false;

        public InfectionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The status line names the owner of the card this one sits next to, and it is shown
            // only while the card is next to a card.
            SpecialStringMaker.ShowSpecialString(() => (this.Card.Location.OwnerTurnTaker.Name + " is infected."), relatedCards: () => new Card[] { this.Card.Location.OwnerCard }).Condition  = () => this.Card.Location.IsNextToCard;
        }

        // Move this card next to the non-infected character with the lowest HP.
        // If all hero characters are infected, play the top card of the villain deck.
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // With no active, uninfected hero character in play there is nothing to attach to, so
            // the card is routed to the villain trash instead.
            if (FindCardsWhere(this.NotInfected).Count() == 0)
            {
                storedResults.Add(new MoveCardDestination(this.TurnTaker.Trash));

                _foundHero = false;
            }
            else
            {
                // The selection writes the chosen destination into storedResults; any in-play,
                // active, uninfected hero character card is eligible.
                IEnumerator selectHero = this.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria(this.NotInfected, "active heroes who are not infected"), storedResults, isPutIntoPlay, decisionSources);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectHero);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectHero);
                }

                _foundHero = true;
            }
        }

        public override IEnumerator Play()
        {
            // If all hero characters are infected...
            if (!_foundHero && FindCardsWhere(this.NotInfected).Count() == 0)
            {
                Card originalCard = this.Card;

                // ...move this card to the villain trash and then play the top card of the villain deck.
				// Run the fallback first in case we're going to move this card to its owner's deck instead
                IEnumerator fallback = RunIfUnableToEnterPlay();
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(fallback);
                }
                else
                {
                    GameController.ExhaustCoroutine(fallback);
                }

                // If the card has already been moved, don't do anything
                if (this.Card == originalCard && this.Card.IsInPlayAndHasGameText)
                {
                    IEnumerator discarding = DestroyCard(this.Card);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(discarding);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(discarding);
                    }
                }
            }

            // Cleared on every path so a stale true from an earlier placement cannot skip the
            // fallback on a later play.
            _foundHero = false;
        }

        /// <summary>
        /// Does nothing while any uninfected active hero remains. Otherwise it plays the top
        /// villain card only if the villain deck or trash holds a card whose identifier differs
        /// from this one; when both hold only copies of this card, just the message is sent.
        /// </summary>
        public override IEnumerator RunIfUnableToEnterPlay()
        {
            if (FindCardsWhere(this.NotInfected).Count() == 0)
            {
                if (this.TurnTaker.Deck.Cards.Any(c => c.Identifier != this.Card.Identifier) || this.TurnTaker.Trash.Cards.Any(c => c.Identifier != this.Card.Identifier))
                {
                    IEnumerator messages = SendMessage("All active heroes are already infected! Moving this card to the villain trash and playing the top card of the villain deck...");
                    IEnumerator playTheTop = PlayTheTopCardOfTheVillainDeckResponse(null);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(messages);
                        yield return GameController.StartCoroutine(playTheTop);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(messages);
                        GameController.ExhaustCoroutine(playTheTop);
                    }
                }
                else
                {
                    IEnumerator messages = SendMessage("All active heroes are already infected, and there are no non-\"Infection\" cards in the villain deck or trash to play.");
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(messages);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(messages);
                    }
                }
            }
        }

        public override void AddTriggers()
        {
            // At the start of each hero turn, deal this hero 1 toxic damage unless that character is infected.
            AddStartOfTurnTrigger(tt => Card.Location.OwnerTurnTaker == tt, DealSelfDamageResponse, TriggerType.DealDamage);          
        }

        /// <summary>
        /// Fires at the start of the turn of whoever owns the location this card is in. If that
        /// hero counts as infected, each of its infected character cards deals 1 toxic damage to
        /// itself, so a hero with two infected character cards takes two separate hits.
        /// </summary>
        private IEnumerator DealSelfDamageResponse(PhaseChangeAction p)
        {
            if (IsInfected(p.ToPhase.TurnTaker))
            {
                IEnumerable<Card> infected = p.ToPhase.TurnTaker.CharacterCards.Where(c => c.IsInfected);
                IEnumerator infectionDamage = DealDamageToSelf(c => infected.Contains(c), 1, DamageType.Toxic);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(infectionDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(infectionDamage);
                }
            }
        }

        /// <summary>
        /// Matches in-play hero character cards with game text whose owning hero is active and not
        /// infected; an empty result is the signal that every active hero is already infected.
        /// </summary>
        private Func<Card, bool> NotInfected
        {
            get
            {
                return (Card c) => c.IsInPlayAndHasGameText && c.IsHeroCharacterCard && 
                    c.Owner.IsHero && !c.Owner.ToHero().IsIncapacitatedOrOutOfGame && !IsInfected(c.Owner);
            }
        }
    }
}
