/*
 * Journal entry that stores a full copy of the game as it stands when the entry is constructed.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class GameStateJournalEntry : JournalEntry
    {
        public GameStateJournalEntry(Journal journal)
            : base(journal, null)
        {
            // Passes the journal's runtime type to Game.Copy in a type array and casts the result
            // to Game, which yields null if Copy returns any other type.
            this.GameCopy = journal.Game.Copy(new Type[] { journal.GetType() }) as Game;
        }

        public Game GameCopy { get; private set; }

        public override string ToString()
        {
            return string.Format("The game state was recorded.");
        }
    }
}
