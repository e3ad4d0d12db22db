using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Starts a coroutine and returns the object that tracks it.
    /// </summary>
    /// <param name="coroutine">The coroutine to start.</param>
    /// <returns>The object tracking the started coroutine.</returns>
    public delegate object GameControllerCoroutineRunner(IEnumerator coroutine);
}
