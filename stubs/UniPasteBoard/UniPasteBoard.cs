// Stand-in for UniPasteBoard (global namespace), the system clipboard plug-in: there is no system
// clipboard here.
public static class UniPasteBoard
{
    /// <summary>The string goes nowhere: there is no clipboard to put it on.</summary>
    public static void SetClipBoardString(string text)
    {
    }
}
