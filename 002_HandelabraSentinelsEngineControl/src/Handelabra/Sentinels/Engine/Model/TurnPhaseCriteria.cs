/*
 * Describes which turn phases to match by phase, turn taker, excluded turn taker, round and
 * excluded round, each of them optional. GetExpression ANDs the set conditions into a predicate
 * over TurnPhase, and IsSameAs compares all five. ToString names only the turn taker and the
 * phase.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false )]
    public class TurnPhaseCriteria : ICriteria<TurnPhase>
    {
        public TurnPhaseCriteria()
        {
        }

        /// <summary>
        /// Matches every round except this one, checked against the game's current round rather
        /// than a round stored on the phase.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? ExcludeRoundNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Any one of the five conditions makes this true.
        /// </summary>
        public bool HasCriteria
        {
            get
            {
                if (Phase != null || TurnTaker != null || NotTurnTaker != null || RoundNumber != null || ExcludeRoundNumber != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// other must be non-null. Each condition is compared with ==, so nulls match only nulls.
        /// </summary>
        public bool IsSameAs(TurnPhaseCriteria other)
        {
            if (Phase == other.Phase
                && TurnTaker == other.TurnTaker
                && NotTurnTaker == other.NotTurnTaker
                && RoundNumber == other.RoundNumber
                && ExcludeRoundNumber == other.ExcludeRoundNumber)
            {
                return true;
            }

            return false;
        }

        [Obfuscation(Exclude = true)]
        public Phase? Phase
        {
            get;
            set;
        }

        [Obfuscation(Exclude = true)]
        public int? RoundNumber
        {
            get;
            set;
        }

        [Obfuscation(Exclude = true)]
        public TurnTaker TurnTaker
        {
            get;
            set;
        }

        [Obfuscation(Exclude = true)]
        public TurnTaker NotTurnTaker
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike CardCriteria, an empty criteria matches nothing: with no condition set the
        /// predicate returns false. Example: RoundNumber 3 with Phase PlayCard accepts the
        /// play-card phase of any turn taker while the game is in round 3.
        /// </summary>
        public Func<TurnPhase, bool> GetExpression()
        {
            return (TurnPhase turnPhase) =>
            {
                if (HasCriteria)
                {
                    bool value = true;

                    if (RoundNumber != null)
                    {
                        // Rounds are read through the phase's turn taker, so both TurnTaker and
                        // its Game must be present.
                        value = value && turnPhase.TurnTaker.Game.Round == RoundNumber.Value;
                    }
                    if (ExcludeRoundNumber != null)
                    {
                        value = value && turnPhase.TurnTaker.Game.Round != ExcludeRoundNumber.Value;
                    }
                    if (Phase != null)
                    {
                        value = value && turnPhase.Phase == Phase.GetValueOrDefault();
                    }
                    if (TurnTaker != null)
                    {
                        value = value && turnPhase.TurnTaker == TurnTaker;
                    }
                    if (NotTurnTaker != null)
                    {
                        value = value && turnPhase.TurnTaker != NotTurnTaker;
                    }

                    return value;
                }
                return false;
            };
        }

        /// <summary>
        /// Example: turn taker T with phase PlayCard gives T and PlayCard joined by "/". Rounds and
        /// NotTurnTaker are not shown.
        /// </summary>
        public override string ToString()
        {
            List<string> words = new List<string>();

            if (TurnTaker != null)
            {
                words.Add(TurnTaker.Name);
            }

            if (Phase != null)
            {
                words.Add(Phase.ToString());
            }
            
            return words.ToRecursiveString("/");
        }
    }
}
