using System;
using UnityEngine;

public class DebugLogger {
    /// <summary>
    /// Counted down by Time.deltaTime on each skipped call. At one call per frame this is about 10
    /// seconds.
    /// </summary>
    const float LogFrequency = 10;

    static float _logTimeout = 0;

    // traps calls to Debug.Log, currently discards them
    public static void Log(object message, UnityEngine.Object context = null)
    {
    }
    // traps calls to Debug.LogError, currently discards them
    public static void LogError(object message, UnityEngine.Object context = null)
    {
    }
    // traps calls to Debug.LogWarning, currently discards them
    public static void LogWarning(object message, UnityEngine.Object context = null)
    {
    }
    // traps calls to Debug.LogException, currently discards them
    public static void LogException(System.Exception exception, UnityEngine.Object context = null)
    {
    }

    public static void LogForAmazon(object message, UnityEngine.Object context = null)
    {
    }    
    // logs a message, then skips calls until the timeout has counted down
    public static void LogInfrequent(object message, UnityEngine.Object context = null)
    {

        // The first call always logs, because the timeout starts at 0.
        if(_logTimeout <= 0)
        {
            Debug.Log(message, context);
            _logTimeout = LogFrequency;
        }
        else
        {
            _logTimeout -= Time.deltaTime;
        }
    }    
}
