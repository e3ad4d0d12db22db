/*
 * Turn taker controller for a team with no single character card. It finds the instructions card
 * on first use and hands incapacitation to that card's controller. It answers requests for a
 * character card with null and a warning. The team counts as incapacitated when it has no target
 * in play with game text, or when the instructions card is flipped.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class TheSentinelsTurnTakerController : HeroTurnTakerController
    {
        public TheSentinelsTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        /// <summary>
        /// Cached after the first successful lookup; if the instructions card is not found, it
        /// stays null and the lookup is retried on the next read.
        /// </summary>
        private CharacterCardController _instructions;
        public override CharacterCardController IncapacitationCardController
        {
            get
            {
                if (_instructions == null)
                {
                    Card instructions = TurnTaker.FindCard("TheSentinelsInstructions");
                    if (instructions != null)
                    {
                        _instructions = (CharacterCardController)FindCardController(instructions);
                    }
                }
                return _instructions;
            }
        }

        public override Card CharacterCard
        {
            get
            {
                // Callers asking for one character card get null and must reach the team's cards
                // another way.
                Log.Warning("There was a request for The Sentinels' character card, which is null.");
                return null;
            }
        }

        public override bool IsIncapacitated
        {
            get
            {
                // True when no team target is in play with game text, or when the instructions
                // card has flipped after the last other active character card left.
                return FindCardsWhere(c => c.Owner == TurnTaker && c.IsTarget && c.IsInPlayAndHasGameText).Count() == 0
                    || IncapacitationCardController.Card.IsFlipped;
            }
        }

        public override bool IsIncapacitatedOrOutOfGame
        {
            get
            {
                return IsIncapacitated || IncapacitationCardController.Card.IsOutOfGame;
            }
        }
    }
}
