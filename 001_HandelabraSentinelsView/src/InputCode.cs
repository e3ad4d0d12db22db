namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The input buttons of the keyboard and game controller. Each name is the button name given to
    /// Input.GetButtonDown; None, the default, is no button.
    /// </summary>
    public enum InputCode
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Confirm,
        NextTab,
        PreviousTab,
        ToggleKeyboardHintPolicyOverride,
        Item1,
        Item2,
        Item3,
        Item4,
        Item5,
        Item6,
        Item7,
        Item8,
        Item9,
        Item10,
        Item11,
        Item12
    }
}
