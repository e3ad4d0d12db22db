namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Whether the cloud backend (Parse) has been set up; the screens fetch news, weekly issues and
    /// deck links, and send the app-open event, only once it has. Set by whoever sets the backend
    /// up; false until then.
    /// </summary>
    public static class ParseManager
    {
        public static bool Initialized { get; set; }
    }
}
