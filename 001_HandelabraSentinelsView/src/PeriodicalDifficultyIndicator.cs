/*
 * On Start, redraws the inherited difficulty display from its current advanced and challenge
 * flags.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class PeriodicalDifficultyIndicator : DifficultyElement {
        void Start() {
            UpdateDifficultyIndicator(advanced, challenge);
        }
    }
}
