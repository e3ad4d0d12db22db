namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The screen or panel that keyboard input currently belongs to. Navigators and key bindings
    /// only act in their own context.
    /// </summary>
    public enum KeyboardContext
    {
        MainMenu,
        OptionsPanel,
        DeckBrowserMenu,
        GameSetup,
        GameSetupSelectionArea,
        FullCard,
        DecisionList
    }
}
