/*
 * Describes a group of turn takers through optional filters, and turns those filters into a
 * predicate and a display label. A filter left null is ignored. GetExpression ANDs together every
 * filter that is set, while ToString describes only the first set filter in its priority order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine
{
    [Serializable]
    [Obfuscation(ApplyToMembers = false, Exclude = true)]
    public class TurnTakerCriteria
    {
        public TurnTakerCriteria()
        {
        }

        [Obfuscation(Exclude = true)]
        public bool? IsEnvironment { get; set; }

        [Obfuscation(Exclude = true)]
        public bool? IsHero { get; set; }

        [Obfuscation(Exclude = true)]
        public List<TurnTaker> IsOneOfTheseTurnTakers { get; set; }

        [Obfuscation(Exclude = true)]
        public TurnTaker IsSpecificTurnTaker { get; set; }

        [Obfuscation(Exclude = true)]
        public bool? IsVillain { get; set; }

        public bool HasCriteria
        {
            get
            {
                // False only when all five filters are null.
                return IsEnvironment != null
                    || IsHero != null
                    || IsOneOfTheseTurnTakers != null
                    || IsSpecificTurnTaker != null
                    || IsVillain != null;
            }
        }

        public Func<TurnTaker, bool> GetExpression()
        {
            return turnTaker =>
            {
                // Starts true so that a criteria with no filters accepts every turn taker; each
                // filter that is set can only narrow the result. Setting IsHero = true and
                // IsVillain = true matches only turn takers that are both.
                bool expression = true;

                if (IsHero != null)
                {
                    // A false value still filters, so IsHero = false keeps only turn takers whose
                    // IsHero is false.
                    expression &= turnTaker.IsHero == IsHero.Value;
                }

                if (IsVillain != null)
                {
                    expression &= turnTaker.IsVillain == IsVillain.Value;
                }

                if (IsEnvironment != null)
                {
                    expression &= turnTaker.IsEnvironment == IsEnvironment.Value;
                }

                if (IsSpecificTurnTaker != null)
                {
                    expression &= turnTaker == IsSpecificTurnTaker;
                }

                if (IsOneOfTheseTurnTakers != null)
                {
                    // An empty list still counts as set, so it rejects every turn taker.
                    expression &= IsOneOfTheseTurnTakers.Contains(turnTaker);
                }

                return expression;
            };
        }

        public override string ToString()
        {
            // Returns for the first filter that is set, in this order, so any other set filters
            // are left out of the text. The hero, villain and environment labels are the same
            // whether the flag is true or false.
            if (IsSpecificTurnTaker != null)
            {
                // Uses the character card's title and falls back to the turn taker's name when
                // there is no character card.
                return IsSpecificTurnTaker.CharacterCard != null ? IsSpecificTurnTaker.CharacterCard.Title : IsSpecificTurnTaker.Name;
            }
            if (IsOneOfTheseTurnTakers != null)
            {
                return IsOneOfTheseTurnTakers.ToCommaList(useWordAnd: true);
            }
            if (IsHero != null)
            {
                return "Heroes";
            }
            if (IsVillain != null)
            {
                return "The Villain";
            }
            if (IsEnvironment != null)
            {
                return "The Environment";
            }
            // With no filter set, the result is an empty string.
            return "";
        }
    }
}
