/*
 * Marks one card as subject to every Bounty card in play on behalf of a turn taker. It describes
 * itself in text, keeps its card reference current when cards are replaced, and produces no
 * triggers.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class BountyTargetStatusEffect : StatusEffect
    {
        public BountyTargetStatusEffect(TurnTaker turnTaker, Card target)
            : base()
        {
            TurnTaker = turnTaker;
            Target = target;
        }

        [Obfuscation(Exclude = true)]
        public TurnTaker TurnTaker
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public Card Target
        {
            get;
            private set;
        }

        public override bool GeneratesTriggers
        {
            get { return false; }
        }

        public override string ToString()
        {
            string result = string.Format("{0} is affected by all Bounty cards in play.", Target.Title);
            // Only a turn taker with this one name gets the extra bracket-tagged suffix.
            if (TurnTaker.Name == "Guise")
            {
                result += " [b]pew pew![/b]";
            }
            return result;
        }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            // The base class updates its own references first; the target is then swapped only
            // when it is the exact card being replaced.
            if (Target != null && Target == fromCard)
            {
                Target = toCard;
            }
        }
    }
}
