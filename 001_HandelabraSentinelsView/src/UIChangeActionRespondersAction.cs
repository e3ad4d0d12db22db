namespace Handelabra.Sentinels.View
{
    using UnityEngine;
    using Engine.Controller;

    /// <summary>
    /// Declares a view type for responder changes with no members beyond UIGameAction.
    /// </summary>
    public class UIChangeActionRespondersAction : UIGameAction
    {

    }
}
