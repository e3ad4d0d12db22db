/*
 * Holds a player's choice of one word from a fixed list. The choice is stored as the word itself.
 * Index maps that word back to its position, and ChooseIndex maps a position to its word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// A SelectWordDecision is used to ask a player to select one word from list of words.
    /// </summary>
    public class SelectWordDecision : DecisionBase
    {
        public SelectWordDecision(GameController gameController, HeroTurnTakerController hero, SelectionType selectionType, IEnumerable<string> words, bool isOptional = false, CardSource cardSource = null)
            : base(gameController, hero, cardSource) 
        {
            Choices = words;
            this.SelectionType = selectionType;
            IsOptional = isOptional;
        }

        public IEnumerable<string> Choices { get; private set; }

        /// <summary>
        /// Done once a word is set or the base FinishedSelecting flag is true.
        /// </summary>
        public override bool Completed { get { return SelectedWord != null || FinishedSelecting; } }

        public string SelectedWord { get; set; }

        public override int? Index
        {
            get
            {
                // Null when nothing is selected or when the stored word is not in Choices, for
                // example after SelectedWord is set directly to some other string.
                if (SelectedWord != null && Choices.Contains(SelectedWord))
                    return Choices.IndexOf(SelectedWord);
                else
                    return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // ElementAt throws for an index outside Choices.
            SelectedWord = Choices.ElementAt(index);
        }
    }
}
