namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The animated arrow a tutorial step shows, named as in the tutorial data. None, the default,
    /// shows no arrow.
    /// </summary>
    public enum TutorialInteractionHint
    {
        None,
        SingleClick,
        DoubleClick,
        DragUp,
        Trash,
        Meanwhile
    }
}
