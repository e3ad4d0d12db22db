namespace Handelabra.Sentinels.View
{
    using UnityEngine;

    /// <summary>
    /// Declares a view type for completed card plays with no members beyond UIGameAction.
    /// </summary>
    public class UICompletedCardPlayAction : UIGameAction
    {
    }
}
