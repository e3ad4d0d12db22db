/*
 * Display modes for moved cards: none, each card, or only when there are no matches.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public enum MoveCardDisplay
    {
        None,
        ShowEachCard,
        OnlyIfNoMatches
    }
}
