using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// A wrapper around a decision being made.
    /// </summary>
    /// <param name="decision">The <see cref="IDecision" /> being made.</param>
    /// <returns></returns>
    public delegate IEnumerator GameControllerDecisionEvent(IDecision decision);
}
