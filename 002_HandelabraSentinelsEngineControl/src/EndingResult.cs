using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// The first three values are wins, the next four are losses, and DebugEnding is neither.
    /// OblivAeonVictory is a win and OblivAeonDefeat a loss of the OblivAeon mode, whose endings
    /// are told by the environment.
    /// </summary>
    public enum EndingResult
    {
        VillainDestroyedVictory,
        AlternateVictory,
        PrematureVictory,
        HeroesDestroyedDefeat,
        AlternateDefeat,
        PrematureDefeat,
        EnvironmentDefeat,
        DebugEnding,
        OblivAeonVictory,
        OblivAeonDefeat
    }
}
