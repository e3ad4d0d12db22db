using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// A wrapper class around a game action.
    /// </summary>
    /// <param name="action">The <see cref="T:Handelabra.Sentinels.Engine.Model.GameAction" /> being performed.</param>
    /// <returns></returns>
    public delegate IEnumerator GameControllerActionEvent(GameAction action);
}
