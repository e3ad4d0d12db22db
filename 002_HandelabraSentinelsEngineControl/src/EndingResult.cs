using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// The first three values are wins, the next three are losses, and DebugEnding is neither.
    /// </summary>
    public enum EndingResult
    {
        VillainDestroyedVictory,
        AlternateVictory,
        PrematureVictory,
        HeroesDestroyedDefeat,
        AlternateDefeat,
        EnvironmentDefeat,
        DebugEnding
    }
}
