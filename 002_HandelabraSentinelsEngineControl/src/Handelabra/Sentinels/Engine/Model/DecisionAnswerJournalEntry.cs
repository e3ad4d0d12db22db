/*
 * Records how a decision, identified by a string, was answered: by an answer index, by skipping,
 * or by automatic decision, plus an optional selected card or turn taker. ToString turns these
 * fields into one log line, choosing the answer text and the selection text by a fixed precedence.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude=true, ApplyToMembers=true)]
    [Serializable]
    public class DecisionAnswerJournalEntry : JournalEntry
    {
        public DecisionAnswerJournalEntry(Journal journal, string decisionIdentifier, HeroTurnTaker decisionMaker, int? answerIndex, bool skipped, bool autodecided, TurnTaker selectedTurnTaker, Card selectedCard, Card cardSource)
            : base(journal, cardSource)
        {
            DecisionIdentifier = decisionIdentifier;
            AnswerIndex = answerIndex;
            Skipped = skipped;
            AutoDecided = autodecided;
            DecisionMaker = decisionMaker;
            SelectedTurnTaker = selectedTurnTaker;
            SelectedCard = selectedCard;
        }

        public HeroTurnTaker DecisionMaker { get; private set; }

        public string DecisionIdentifier { get; private set; }

        public int? AnswerIndex { get; private set; }

        public bool Skipped { get; private set; }

        public bool AutoDecided { get; private set; }

        public TurnTaker SelectedTurnTaker { get; private set; }

        public Card SelectedCard { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            string decisionMaker = DecisionMaker != null ? DecisionMaker.Name : "Everyone";
            string answerString = "None";
            // Precedence: a non-negative index wins over Skipped, and Skipped wins over
            // AutoDecided. A null or negative index with neither flag shows "None". For example,
            // index -1 with Skipped true gives "Skip", and index 0 gives "0" whatever the flags
            // are.
            if (AnswerIndex != null && AnswerIndex.Value >= 0)
            {
                answerString = "" + AnswerIndex.Value;
            }
            else if (Skipped)
            {
                answerString = "Skip";
            }
            else if (AutoDecided)
            {
                answerString = "Auto-Decide";
            }

            string selection = "";
            // A selected card wins over a selected turn taker, and with neither set nothing
            // follows the answer. For example, index 2 with card "X" ends "with answer 2: X.".
            if (SelectedCard != null)
            {
                selection = ": " + SelectedCard.Title;
            }
            else if(SelectedTurnTaker != null)
            {
                selection = ": " + SelectedTurnTaker.Name;
            }

            return string.Format("{0} answered decision with ID {1} with answer {2}{3}.", decisionMaker, DecisionIdentifier, answerString, selection);
        }
    }
}
