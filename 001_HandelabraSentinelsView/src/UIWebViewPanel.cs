/*
 * Opens links either by passing custom URLs to CustomURLHelper or by showing them in a UniWebView
 * attached to this panel. The web view is created on first use and reused afterwards; closing
 * hides it and deactivates the panel.
 */
using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{

    public class UIWebViewPanel : MonoBehaviour
    {
        [NonSerialized]
        UniWebView WebView;

        public void OpenURL(string url)
        {

            if (CustomURLHelper.IsCustomURL(url))
            {

                // send the App to the store or a message about the URL if neccessary
                CustomURLHelper.ActOnURL(url);
            }
            else
            {       

                gameObject.SetActive(true);

                if(WebView == null)
                {
                    WebView = gameObject.AddComponent<UniWebView>();

                    // display a spinner while the webpage loads.
                    WebView.SetShowSpinnerWhenLoading(true);
                    WebView.bouncesEnable = true;

                    // Padding comes from screen height: at 1000 px the third inset is 100 and the
                    // others 20; the int cast truncates fractions.
                    int hPadding = (int)(UniWebViewHelper.screenHeight * 0.02f);
                    int topPadding = (int)(UniWebViewHelper.screenHeight * 0.1f);
                    WebView.insets = new UniWebViewEdgeInsets(hPadding, hPadding, topPadding, hPadding);


                    // Subscribed only when the view is created, so repeated opens add no duplicate
                    // handlers.
                    WebView.OnWebViewShouldClose += WebViewShouldClose;
                }

                WebView.Show();

                WebView.Load(url);
            }
        }

        public void CloseWebView()
        {

            if(WebView != null)
            {
                // A failing Hide is logged and swallowed so the panel is still deactivated below.
                try
                {
                    WebView.Hide();
                }
                catch(Exception error)
                {
                    Debug.LogException(error);
                }
            }

            gameObject.SetActive(false);
        }

        public bool WebViewShouldClose(UniWebView webView)
        {
            // Returning true lets the close go ahead; the UniWebView component stays attached for
            // reuse.
            gameObject.SetActive(false);

            return true;
        }
    }
}
