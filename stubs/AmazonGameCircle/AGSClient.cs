// Stand-in for the Amazon GameCircle plug-in (AGSClient, AGSPlayerClient). The service is not
// available: Init reports ServiceNotReadyEvent, no player is signed in, and a request for the local
// player completes with an error.
using System;

public enum GameCirclePopupLocation { TOP_CENTER }

public class AGSPlayer
{
}

public class AGSRequestPlayerResponse
{
    public string error;
    public AGSPlayer player;

    public bool IsError()
    {
        return !string.IsNullOrEmpty(this.error);
    }
}

public static class AGSClient
{
    internal const string NotAvailable = "Amazon GameCircle is not available.";

    public static event Action ServiceReadyEvent;
    public static event Action<string> ServiceNotReadyEvent;

    public static bool IsServiceReady()
    {
        return false;
    }

    /// <summary>Where GameCircle's pop-ups show; without the service none is shown.</summary>
    public static void SetPopUpLocation(GameCirclePopupLocation location)
    {
    }

    public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
    {
        if (ServiceNotReadyEvent != null)
        {
            ServiceNotReadyEvent(NotAvailable);
        }
    }

    /// <summary>Shows GameCircle's own screens; without the service there are none.</summary>
    public static void ShowGameCircleOverlay()
    {
    }

    public static void ShowSignInPage()
    {
    }
}

public static class AGSPlayerClient
{
    public static event Action<bool> OnSignedInStateChangedEvent;
    public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;

    public static bool IsSignedIn()
    {
        return false;
    }

    public static void RequestLocalPlayer()
    {
        if (RequestLocalPlayerCompleted != null)
        {
            RequestLocalPlayerCompleted(new AGSRequestPlayerResponse { error = AGSClient.NotAvailable });
        }
    }
}
