/*
 * Chooses between the highest-HP and lowest-HP extremes.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public enum HighestLowestHP
    {
        HighestHP,
        LowestHP
    }
}
