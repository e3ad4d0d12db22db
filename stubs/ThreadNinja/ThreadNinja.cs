// Stand-in for Thread Ninja (CielaSpike), which runs coroutines on a background thread until they
// yield Ninja.JumpToUnity: here the whole coroutine runs as an ordinary coroutine of the
// MonoBehaviour, and the jump markers are passed over.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public sealed class Ninja
    {
        /// <summary>Yielded to go on on Unity's main thread.</summary>
        public static readonly Ninja JumpToUnity = new Ninja();
    }
}

public static class ThreadNinjaMonoBehaviourExtensions
{
    public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
    {
        return behaviour.StartCoroutine(SkipJumps(routine));
    }

    private static IEnumerator SkipJumps(IEnumerator routine)
    {
        while (routine.MoveNext())
        {
            if (!(routine.Current is CielaSpike.Ninja)) yield return routine.Current;
        }
    }
}
