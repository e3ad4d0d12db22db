namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// How many keyboard hints are shown, fewest first. A hint shows while the policy in force is at
    /// least the binding's own policy, so the order matters and is saved as an int.
    /// </summary>
    public enum KeyboardHintPolicy
    {
        None,
        Some,
        All,
        ShowAlways
    }
}
