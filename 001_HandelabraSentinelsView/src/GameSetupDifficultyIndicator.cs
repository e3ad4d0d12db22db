/*
 * Draws its markers once at startup from the inherited advanced and challenge flags;
 * GameSetupCardView and GameSetupDifficultyToggle redraw it later.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupDifficultyIndicator : DifficultyElement
    {
        
        #region Startup

        // Use this for initialization
        private void Start()
        {
            UpdateDifficultyIndicator(advanced, challenge);
        }
        #endregion

    }
}
