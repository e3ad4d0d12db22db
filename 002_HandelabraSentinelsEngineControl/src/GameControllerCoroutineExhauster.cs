using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Runs a coroutine to completion.
    /// </summary>
    /// <param name="coroutine">The coroutine to run.</param>
    public delegate void GameControllerCoroutineExhauster(IEnumerator coroutine);
}
