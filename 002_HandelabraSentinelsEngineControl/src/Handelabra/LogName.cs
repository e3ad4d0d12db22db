namespace Handelabra
{
    /// <summary>
    /// The channels of Log.Debug. A channel's messages are written only while it is switched on
    /// with Log.ToggleLogName; Silent switched on mutes Log.Debug altogether.
    /// </summary>
    public enum LogName
    {
        AIDebug,
        Action,
        ActionLog,
        Actions,
        AutoDecider,
        Controller,
        ControllerDebug,
        Core,
        Coroutine,
        CoroutineGraph,
        Custom,
        Custom4,
        Custom5,
        Damage,
        DamageLog,
        Debug,
        DebugGameLogic,
        Engine,
        ExecuteFlow,
        FastCoroutines,
        Game,
        GameController,
        GameControllerEvent,
        GameState,
        HurrierLog,
        Identifier,
        Model,
        PlayerAction,
        PowerUsageLog,
        Pretend,
        PretendActions,
        PromoCardUnlock,
        SetUp,
        Silent,
        Simulation,
        Sys,
        Trigger,
        Turn,
        Unlocks,
        Verbose
    }
}
