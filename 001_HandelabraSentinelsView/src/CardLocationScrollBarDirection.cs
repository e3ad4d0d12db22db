namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The way a card location's scroll bar runs.
    /// </summary>
    public enum CardLocationScrollBarDirection
    {
        Horizontal,
        Vertical
    }
}
