/*
 * Shows the difficulty as an "... edition" caption with its colour, and hides itself when neither
 * flag is set.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class PeriodicalEditionDifficultyIndicator : PeriodicalDifficultyIndicator
    {
        #region Mono
        void Start()
        {
            UpdateDifficultyIndicator(advanced, challenge);
        }
        #endregion

        public override void UpdateDifficultyIndicator(bool adv, bool cha)
        {
            advanced = adv;
            challenge = cha;

            var caption = GetDifficultyString() + " edition";

            var color = GetDifficultyColor();

            DifficultyLabel.text = caption;
            DifficultyColor.color = color;
            // Deactivates the indicator for the plain difficulty, when neither advanced nor
            // challenge is set.
            gameObject.SetActive(adv || cha);
        }
    }
}
