// Stand-in for Android Native (global namespace): native dialogs and the share intent. There is no
// Android here: dialogs are never shown, so they never complete, and nothing is shared.
using System;

public enum AndroidDialogResult
{
    YES,
    NO,
    Affirmative = YES,
}

public class AndroidDialog
{
    /// <summary>Raised with the button chosen (never here: the dialog is not shown).</summary>
    public event Action<AndroidDialogResult> OnComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        return new AndroidDialog();
    }
}

public static class AndroidSocialGate
{
    /// <summary>There is no Android share sheet here; nothing is shared.</summary>
    public static void StartShareIntentWithSubject(string caption, string message, string subject, string filters)
    {
    }
}
