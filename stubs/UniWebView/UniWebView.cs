// Stand-in for UniWebView (global namespace), the in-app web view: it keeps its settings; no page is
// loaded and nothing is shown.
using UnityEngine;

/// <summary>Margins of the web view from the screen edges, in points.</summary>
public struct UniWebViewEdgeInsets
{
    public int left;
    public int right;
    public int top;
    public int bottom;

    public UniWebViewEdgeInsets(int left, int right, int top, int bottom)
    {
        this.left = left;
        this.right = right;
        this.top = top;
        this.bottom = bottom;
    }
}

public static class UniWebViewHelper
{
    public static int screenHeight { get { return Screen.height; } }
}

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    /// <summary>Asked before the view closes itself (never here: nothing is shown to close).</summary>
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public UniWebViewEdgeInsets insets;
    public bool bouncesEnable;

    /// <summary>Nothing is loaded here, so there is no spinner to show.</summary>
    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    /// <summary>No page is fetched here.</summary>
    public void Load(string url)
    {
    }

    /// <summary>No web view is shown here.</summary>
    public void Show()
    {
    }

    public void Hide()
    {
    }
}
