/*
 * At the end of its owner's turn, this card searches the villain deck and trash for the card
 * identified by RUNES_OF_MALEDICTION and plays it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class CorruptedEffigyCardController : CardController
    {
        /// <summary>
        /// This identifier is used to find the card in both locations.
        /// </summary>
        const string RUNES_OF_MALEDICTION = "RunesOfMalediction";
        public CorruptedEffigyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PutIntoPlayResponse, TriggerType.PlayCard);
        }

        private IEnumerator PutIntoPlayResponse(PhaseChangeAction phaseChange)
        {
            // The deck and the trash are both passed, so the card is found whichever of the two
            // holds it.
            IEnumerator e = PlayCardFromLocations(new Location[] { this.TurnTaker.Deck, this.TurnTaker.Trash }, RUNES_OF_MALEDICTION, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
            }
        }
    }
}
