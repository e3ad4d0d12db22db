namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// A popup list for long item lists (the quick play heroes); it adds nothing to UIPopupList.
    /// </summary>
    public class UIScrollablePopupList : UIPopupList
    {
    }
}
