/*
 * Draws the difficulty indicator once on Start from the inherited advanced and challenge values.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class EndGameDifficultyIndicator : DifficultyElement
    {
        private void Start()
        {
            UpdateDifficultyIndicator(advanced, challenge);
        }    
    }
}
