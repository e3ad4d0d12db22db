/*
 * Logs a move from one turn phase to another, keeping both phases and an index. FromPhase may be
 * null, and ToString then describes only the phase entered.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PhaseChangeJournalEntry : JournalEntry
    {
        public PhaseChangeJournalEntry(Journal journal, TurnPhase fromPhase, TurnPhase toPhase, int turnPhaseIndex)
            : base(journal, null)
        {
            FromPhase = fromPhase;
            ToPhase = toPhase;
            TurnPhaseIndex = turnPhaseIndex;
        }

        public TurnPhase FromPhase { get; private set; }

        public int TurnPhaseIndex { get; private set; }

        public TurnPhase ToPhase { get; private set; }

        public override string ToString()
        {
            // With a from-phase, both turn takers are named through their deck definition; without
            // one, the target turn taker's Name is used. ToPhase must be non-null in both
            // branches.
            if (FromPhase != null)
            {
                return string.Format("Went from {0}'s {1} phase to {2}'s {3} phase (index: {4})", FromPhase.TurnTaker.DeckDefinition.Name, FromPhase.Phase, ToPhase.TurnTaker.DeckDefinition.Name, ToPhase.Phase, TurnPhaseIndex);
            }
            return string.Format("Went to {0}'s {1} phase (index: {2})", ToPhase.TurnTaker.Name, ToPhase.Phase, TurnPhaseIndex);
        }
    }
}
