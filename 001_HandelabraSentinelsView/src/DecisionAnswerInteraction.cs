namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// How the player chose a decision answer; reported to analytics.
    /// </summary>
    public enum DecisionAnswerInteraction
    {
        Click,
        Confirm,
        DragDropped
    }
}
