/*
 * Turns a button into a difficulty selector that cycles the inherited advanced and challenge
 * flags. It shows them on the button's label and color and on an optional linked indicator. Start
 * draws the initial state, and each ToggleDifficulty call advances the flags, then redraws through
 * UpdateDifficultyButton.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupDifficultyToggle : DifficultyElement
    {
        #region Public Variables
        
        public UILabel DifficultyButtonLabel;
        public UIButton DifficultyButton;
        public GameSetupDifficultyIndicator DifficultyIndicator;

        #endregion

        #region Startup

        // Use this for initialization
        private void Start()
        {
            UpdateDifficultyButton();
        }
        #endregion

        #region Logic

        public void UpdateDifficultyButton()
        {
            // Label text and tint both come from inherited helpers that read the current flags.
            string difficultyString = GetDifficultyString();
            Color difficultyColor = GetDifficultyColor();

            DifficultyButtonLabel.text = difficultyString;
            DifficultyButton.SetDynamicColors(difficultyColor, 0.5f, 0.97f);
            DifficultyButton.UpdateColor(true);

            if (DifficultyIndicator != null)
            {
                DifficultyIndicator.UpdateDifficultyIndicator(advanced, challenge);
            }
        }

        /// <summary>
        /// Each press moves one step through normal, advanced, challenge, advanced plus challenge,
        /// then back to normal.
        /// </summary>
        public void ToggleDifficulty()
        {
            //true true => false false
            if (advanced && challenge)
            {
                advanced = false;
                challenge = false;
            }
            //false true => true true
            else if (challenge)
            {
                advanced = true;
            }
            //true false => false true
            else if(advanced)
            {
                advanced = false;
                challenge = true;
            }
            //false false => true false
            else
            {
                advanced = true;
            }
            UpdateDifficultyButton();
        }

        #endregion
    }
}
