/*
 * Target picks: all, an HP extreme, most cards in play, or a selected target.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public enum TargetType
    {
        All,
        HighestHP,
        LowestHP,
        MostCardsInPlay,
        SelectTarget
    }
}
