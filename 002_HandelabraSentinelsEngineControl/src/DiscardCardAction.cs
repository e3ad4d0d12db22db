/*
 * Discards one card by moving it through GameController.MoveCard from its current location to a
 * destination. The destination defaults to the owner's trash and can be replaced with
 * SetDestination before the action runs. The constructor finds the hero controller from the given
 * player or, for a hero-owned card, from the card's owner. DoActionOnSuccess does nothing for an
 * incapacitated or out-of-game hero. Otherwise it logs the discard, moves the card and sets
 * WasCardDiscarded from the move result.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class DiscardCardAction : GameAction
    {

        public DiscardCardAction(GameController gameController, HeroTurnTakerController player, Card cardToDiscard, TurnTaker responsibleTurnTaker, IEnumerable<IDecision> decisionSources = null)
            : base(gameController)
        {
            CardToDiscard = cardToDiscard;

            // An explicit player wins. When there is none and the owner is not a hero, the
            // property is left unset.
            if (player != null)
            {
                this.HeroTurnTakerController = player;
            }
            else if (this.CardToDiscard.Owner != null && this.CardToDiscard.Owner.IsHero)
            {
                this.HeroTurnTakerController = GameController.FindHeroTurnTakerController(this.CardToDiscard.Owner.ToHero());
            }

            ResponsibleTurnTaker = responsibleTurnTaker;
            DecisionSources = decisionSources;
            WasCardDiscarded = false;
            // Origin records where the card was when the action was built, not where it is when
            // the action runs.
            Origin = cardToDiscard.Location;
            Destination = cardToDiscard.Owner.Trash;
            // By default a card that lands in a play area is played, and it stays face up.
            PlayIfMovingToPlayArea = true;
            FlipFaceDown = false;
        }

        public DiscardCardAction(CardSource cardSource, HeroTurnTakerController player, Card cardToDiscard, TurnTaker responsibleTurnTaker, IEnumerable<IDecision> decisionSources = null)
            : this(cardSource.GameController, player, cardToDiscard, responsibleTurnTaker, decisionSources)
        {
            CardSource = cardSource;
        }

        public Card CardToDiscard { get; private set; }

        public HeroTurnTakerController HeroTurnTakerController { get; set; }

        public TurnTaker ResponsibleTurnTaker { get; private set; }

        public bool WasCardDiscarded { get; private set; }

        public Location Origin { get; private set; }

        public Location Destination { get; private set; }

        public bool PlayIfMovingToPlayArea { get; private set; }

        public bool FlipFaceDown { get; private set; }
        
        public override string ToString()
        {
            string cardName = CardToDiscard != null ? CardToDiscard.Title : "None";
            return string.Format("[DiscardCardAction: Source={0}, Player={1}, CardToDiscard={2}]", SourceString, HeroTurnTakerController.Name, cardName);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // In this branch no move happens and WasCardDiscarded stays false.
            if (HeroTurnTakerController.HeroTurnTaker.IsIncapacitatedOrOutOfGame)
            {
                Log.Debug(HeroTurnTakerController.HeroTurnTaker.Name + " is incapacitated and cannot discard cards.");
            }
            else
            {
                string name = HeroTurnTakerController.Name;
                // The log credits the responsible turn taker when one is given, and otherwise the
                // hero.
                if (ResponsibleTurnTaker != null)
                {
                    name = ResponsibleTurnTaker.Name;
                }
                Log.Debug(LogName.ExecuteFlow, string.Format("{0} discards {1}.", name, CardToDiscard.Title));

                // MoveCard fills this list with its results. Only the first entry is checked, and
                // an empty list means the discard did not happen.
                List<MoveCardAction> storedResults = new List<MoveCardAction>();
                IEnumerator moveE = GameController.MoveCard(HeroTurnTakerController, CardToDiscard, Destination, false, false, PlayIfMovingToPlayArea, null, false, DecisionSources, ResponsibleTurnTaker, storedResults, false, FlipFaceDown, null, true, false, CardSource);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveE);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }

                // This is set after the move coroutine finishes, from whether the card was actually
                // moved.
                WasCardDiscarded = storedResults.Count > 0 && storedResults[0].WasCardMoved;
            }
        }

        /// <summary>
        /// Destination is read only in DoActionOnSuccess, so a call made after that has no effect
        /// on the move. Origin is never changed here.
        /// </summary>
        public void SetDestination(Location destination, bool playIfMovingToPlayArea = true, bool flipFaceDown = false)
        {
            this.Destination = destination;
            this.PlayIfMovingToPlayArea = playIfMovingToPlayArea;
            this.FlipFaceDown = flipFaceDown;
        }
        
    }
}
