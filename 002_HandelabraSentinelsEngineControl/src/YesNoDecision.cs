/*
 * Holds a yes or no choice. Answer stays null until it is chosen, index 0 means no and 1 means
 * yes, and the decision is never optional or auto-decided.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class YesNoDecision : DecisionBase
    {
        public YesNoDecision(GameController gameController, HeroTurnTakerController turnTakerController, SelectionType type, bool requireUnanimous = false, GameAction gameAction = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
            : base(gameController, turnTakerController, cardSource, null, gameAction, associatedCards, null)
        {
            SelectionType = type;
            this.RequireUnanimous = requireUnanimous;
        }

        public override bool AllowAutoDecide
        {
            get
            {
                return false;
            }
        }

        public bool? Answer { get; set; }

        public override bool Completed
        {
            get
            {
                return Answer.HasValue;
            }
        }

        public override bool IsOptional
        {
            get
            {
                return false;
            }
        }

        public bool RequireUnanimous { get; set; }

        public override int? Index
        {
            get
            {
                if (Answer.HasValue)
                {
                    // False maps to 0 and true to 1, the same mapping ChooseIndex reads.
                    return Answer.Value ? 1 : 0;
                }
                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // Any index other than 0 or 1 leaves Answer unchanged, so Completed does not change
            // either.
            if (index == 0)
            {
                Answer = false;
            }
            else if (index == 1)
            {
                Answer = true;
            }
        }
    }
}
