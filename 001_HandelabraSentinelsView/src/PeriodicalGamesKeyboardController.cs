/*
 * Declares empty Start and Update methods for the periodical games screen's KeyboardController.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
  public class PeriodicalGamesKeyboardController : KeyboardController
  {
    #region Mono

    void Start()
    {
    }

    void Update()
    {
    }

    #endregion
  }
}
