using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// A wrapper class around a message action.
    /// </summary>
    /// <param name="action">The <see cref="T:Handelabra.Sentinels.Engine.Model.MessageAction" /> being performed</param>
    /// <returns></returns>
    public delegate IEnumerator GameControllerMessageEvent(MessageAction action);
}
