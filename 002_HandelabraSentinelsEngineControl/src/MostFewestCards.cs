/*
 * Chooses between most and fewest cards in play.
 */
namespace Handelabra.Sentinels.Engine.Controller
{
    public enum MostFewestCards
    {
        MostCardsInPlay,
        FewestCardsInPlay
    }
}
