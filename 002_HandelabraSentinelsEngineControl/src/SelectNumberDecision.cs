/*
 * Asks a hero to pick an integer between Minimum and Maximum inclusive, optionally filtered by
 * AdditionalCriteria. Choices is rebuilt on every read. ChooseIndex turns a position in Choices
 * into SelectedNumber, and Index turns the selected number back into a position. The decision
 * counts as complete once a number is chosen, or when the base flags show it finished or
 * auto-decided, so a completed decision may still have no number.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectNumberDecision : DecisionBase
    {
        public int Maximum { get; set; }
        public int Minimum { get; set; }
        public Func<int, bool> AdditionalCriteria { get; set; }
        public IEnumerable<int> Choices 
        { 
            get 
            {
                // Example: Minimum 2, Maximum 5, with criteria keeping even numbers, gives an
                // array of size 4. Checking 2, 3, 4 and 5 keeps 2 and 4, and the array is trimmed
                // to length 2. When Maximum is below Minimum, the result is null.
                if (Maximum >= Minimum)
                {
                    var arraySize = Maximum - Minimum + 1;
                    var arr = new int[arraySize];
                    var arrayIndex = 0;
                    for (int i = 0; i < arraySize; i++)
                    {
                        // The criteria receive the candidate number, not the loop index.
                        if (AdditionalCriteria == null || AdditionalCriteria(i + Minimum))
                        {
                            arr[arrayIndex] = i + Minimum;
                            arrayIndex++;
                        }
                    }
                    Array.Resize(ref arr, arrayIndex);
                    return arr; 
                }
                else
                    return null;
            } 
        }
        public int? SelectedNumber { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNumberDecision" /> class.
        /// </summary>
        /// <param name="gameController">The game controller for generating actions for this decision.</param>
		/// <param name="hero">The hero that is making the decision.</param>
		/// <param name="selectionType">Selection type.</param>
		/// <param name="min">Minimum number to select.</param>
		/// <param name="max">Maximum number to select.</param>
		/// <param name="cardSource">The Card Source that precipitated this decision.</param>
        /// <param name="isOptional">If set to <c>true</c> is optional.</param>
        public SelectNumberDecision(GameController gameController, HeroTurnTakerController hero, SelectionType selectionType, int min, int max, bool isOptional = false, bool allowAutoDecide = false, Func<int, bool> additionalCriteria = null, CardSource cardSource = null)
            : base(gameController, hero, cardSource)
        {
            this.SelectionType = selectionType;
            this.Minimum = min;
            this.Maximum = max;
            // Only a warning is logged; construction continues, and Choices will return null.
            if (max < min)
            {
                Log.Warning("Maximum option (" + max + ") is less than minimum option (" + min + ") in a SelectNumberDecision.");
            }
            this.IsOptional = isOptional;
            this.AllowAutoDecide = allowAutoDecide;
            this.AdditionalCriteria = additionalCriteria;
        }

        public override bool Completed
        {
            get
            {
                return SelectedNumber != null || FinishedSelecting || AutoDecided;
            }
        }

        public override int? Index
        {
            get
            {
                // Gives the position within the filtered choices: with choices 2 and 4, selecting
                // 4 gives 1. A selected number that is not among the choices gives null.
                if (SelectedNumber != null && Choices.Contains((int)SelectedNumber))
                {
                    return Choices.IndexOf((int)SelectedNumber);
                }
                else
                    return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // ElementAt throws if index is outside the filtered choices, or if Choices is null.
            SelectedNumber = Choices.ElementAt(index);
        }
    }
}
