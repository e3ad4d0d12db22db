namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The kind of input device the player used last.
    /// </summary>
    public enum ControllerType
    {
        Keyboard,
        Mouse
    }
}
