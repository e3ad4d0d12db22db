namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Player actions outside decisions that a tutorial can react to, named as in the tutorial data.
    /// </summary>
    public enum TutorialSpecialAction
    {
        ShowTrash,
        HideTrash,
        ShowFullCard,
        MeanwhileUsed,
        MeanwhileReturn
    }
}
