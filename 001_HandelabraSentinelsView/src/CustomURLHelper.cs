using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Handelabra.Sentinels.View
{
    // sotm://[action]/[path]?parameterkey=parametervalue&...
    //
    // [action] is one of the below supported actions, and [path] and [parameters] are action-specific

    // examples:
    // open title screen: sotm://launch
    // push screen "modeMultiPlayer": sotm://screen/MultiPlayerMode
    // app-to-web (for when we want links on the website to launch the app if it's installed): http://play.game.example/[same as above]
    public static class CustomURLHelper
    {
        public const string ActionPushScreen = "screen";
        public const string ActionLaunch = "launch";
        // there's an 'action' URL, but it can't handle the app's current state (i.e. it's not initialized yet),
        // so the app just asks for the same URL again once it's done initializing
        public const string ActionJoin = "join";

        private const string WebPrefix = "http://play.game.example/";
        private const string CustomScheme = "sotm";
        private const string LastCustomURLPlayerPrefsKey = "LastCustomURL";

        /// <summary>
        /// new Uri throws UriFormatException for strings that are not absolute URIs; the scheme
        /// match ignores case.
        /// </summary>
        public static bool IsCustomURL(string url)
        {
            var uri = new Uri(url);
            return uri.Scheme.ToLower() == CustomScheme;
        }

        public static void ActOnURL(string url)
        {
            if (url.StartsWith(WebPrefix))
            {
                url = url.Replace(WebPrefix, CustomScheme + "://");
            }
            var uri = new Uri(url);
            if (uri.Scheme.ToLower() == CustomScheme)
            {
                // Host carries the action and LocalPath the action-specific path.
                if (uri.Host == ActionPushScreen)
                {
                    PlayerPrefsX.SetString(LastCustomURLPlayerPrefsKey, url); // save it for later if we need it
                    var screenID = uri.LocalPath.Trim('/');
                    MenuController.PushViewController(screenID);
                }
                else if (uri.Host == ActionLaunch)
                {
                    // no problem, the game is already running
                }
                else if (uri.Host == ActionJoin)
                {
                    PlayerPrefsX.SetString(LastCustomURLPlayerPrefsKey, url); // save it for later if we need it
                    MenuController.PushViewController("MultiplayerMenu");
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is stored or the stored URL is for another action; by default
        /// the stored URL is cleared even when the action doesn't match.
        /// </summary>
        public static string GetPath(string action, bool clearAfter = true)
        {
            string path = null;
            if (PlayerPrefsX.HasKey(LastCustomURLPlayerPrefsKey))
            {
                var urlString = PlayerPrefsX.GetString(LastCustomURLPlayerPrefsKey);
                var uri = new Uri(urlString);
                if (uri.Host == action)
                {
                    path = uri.LocalPath.Trim('/');
                }
                if (clearAfter)
                {
                    PlayerPrefsX.DeleteKey(LastCustomURLPlayerPrefsKey);
                }
            }
            return path;
        }

        /// <summary>
        /// Null unless both action and path match; an empty dictionary when the matching URL has no
        /// query.
        /// </summary>
        public static Dictionary<string, string> GetParametersForAction(string action, string path, bool clearAfter = true)
        {
            Dictionary<string, string> parameters = null;
            if (PlayerPrefsX.HasKey(LastCustomURLPlayerPrefsKey))
            {
                var urlString = PlayerPrefsX.GetString(LastCustomURLPlayerPrefsKey);
                var uri = new Uri(urlString);
                var localPath = uri.LocalPath.Trim('/');
                if (uri.Host == action && localPath == path)
                {
                    parameters = DecodeQueryParameters(uri);
                }
                if (clearAfter)
                {
                    PlayerPrefsX.DeleteKey(LastCustomURLPlayerPrefsKey);
                }
            }
            return parameters;
        }

        #region Actions

        public static string GetJoinGameURL(string roomName)
        {
            var shortRoomName = MultiplayerManager.EncodeRoomName(roomName);
            // ActOnURL turns this web link back into a join action.
            var url = string.Format("{0}{1}/{2}", WebPrefix, ActionJoin, shortRoomName);
            return url;
        }

        #endregion


        private static Dictionary<string, string> DecodeQueryParameters(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            if (uri.Query.Length == 0)
                return new Dictionary<string, string>();

            // Pairs split on '&' or ';', then on '='. "a=b=c" keeps "b=c" as the value, and "a" or
            // "a=" gives an empty value. Values stay URL-escaped, and a repeated key throws from
            // ToDictionary.
            return uri.Query.TrimStart('?')
                            .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(kvp => kvp.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                            .ToDictionary(kvp => kvp[0],
                                          kvp => kvp.Length > 2 ? string.Join("=", kvp, 1, kvp.Length - 1) : kvp.Length > 1 ? kvp[1] : string.Empty);
        }
    }
}
