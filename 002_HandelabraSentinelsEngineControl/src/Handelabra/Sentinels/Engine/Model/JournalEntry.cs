/*
 * Captures the game's round and active turn phase when an entry is created, plus the turn index
 * while the journal is recording and an optional source card; every value is fixed once the
 * constructor has run.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JournalEntry
    {
        public JournalEntry(Journal journal, Card cardSource = null)
        {
            Journal = journal;
            Round = Journal.Game.Round;
            // Entries built while the journal is not recording keep TurnIndex null.
            if (Journal.Recording)
            {
                TurnIndex = Journal.Game.TurnIndex;
            }
            TurnPhase = Journal.Game.ActiveTurnPhase;
            CardSource = cardSource;
        }

        public Journal Journal { get; private set; }
        public int Round { get; private set; }
        public int? TurnIndex { get; private set; }
        public TurnPhase TurnPhase { get; private set; }
        public virtual Card CardSource { get; protected set; }
    }
}
