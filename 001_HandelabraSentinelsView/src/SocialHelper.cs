/*
 * Activates the Google Play Games platform once, then checks and runs sign-in of the local user
 * through Unity's Social API. Callers go through AuthenticateIfNecessary. If the user is already
 * signed in, the callback runs at once with (true, null). Otherwise the callback joins a static
 * queue and a sign-in request starts only if none is pending. When the platform reports back,
 * HandleAuthenticateWithError hands the same result to every queued callback in order, then clears
 * the pending flag. All state is static and shared by every caller, guarded only by a plain bool.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;


namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Initializes Google Play Services
    /// </summary>
    public class SocialHelper
    {
        public const string AuthenticatingTitle = "Signing in to Google Play...";
        public const string AuthenticationErrorTitle = "Could not sign in to Google Play";
        public const string AuthenticationErrorMessage = "Google Play login is required for multiplayer. Please try again.";

        /// <summary>
        /// Stays true for the rest of the run, so Activate is called at most once.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// conditionally initializes Google Play Services, based on whether it
        /// has already been initialized for this instance
        /// </summary>
        public static void InitializeStuff()
        {
            if (!_initialized)
            {
                PlayGamesPlatform.Activate();
                _initialized = true;
            }
        }

        public static bool IsAuthenticated()
        {
            // Activation happens first so the Social API calls below use the Play Games platform.
            InitializeStuff();
            bool authenticated = false;
            // A user counts as signed in only if the user exists, reports authenticated, and has
            // both a non-empty id and a non-empty user name. An authenticated user with an empty
            // name still leads to a new Authenticate call.
            authenticated = (Social.localUser != null &&
                Social.localUser.authenticated &&
                !string.IsNullOrEmpty(Social.localUser.id) &&
                !string.IsNullOrEmpty(Social.localUser.userName));
            return authenticated;
        }

        /// <summary>
        /// Conditionally Authenticates the local user if necessary.
        /// </summary>
        /// <param name="callback">
        /// Called back, after authenticating (or immediately if already authenticated)
        /// </param>
        public static void AuthenticateIfNecessary(Action<bool, string> callback = null)
        {
            InitializeStuff();

            // Already signed in means no request and no queueing; the callback gets (true, null)
            // synchronously.
            if (IsAuthenticated())
            {
                Debug.Log("SocialHelper.AuthenticateIfNecessary already authenticated, just calling back.");
                if (callback != null)
                {
                    callback(true, null);
                }
            }
            else
            {
                Debug.Log("SocialHelper.AuthenticateIfNecessary not authenticated, running Authenticate.");
                Authenticate(callback);
            }
        }

        /// <summary>
        /// Queue for Authenticate callbacks, to process.
        /// </summary>
        private static Queue<Action<bool, string>> _authCallbacks = new Queue<Action<bool, string>>();

        /// <summary>
        /// synchronization lock
        /// </summary>
        private static bool _authenticating = false;

        /// <summary>
        /// Starts authentication (if not already authenticating).
        /// Adds any given callback to the queue to be processed when
        /// authentication completes.
        /// </summary>
        private static void Authenticate(Action<bool, string> callback = null)
        {
            // The null-user check runs only when a callback is given. It fails that callback at
            // once and returns before any request starts.
            if (callback != null)
            {
                if (Social.localUser == null)
                {
                    Debug.LogError("SocialHelper.Authenticate: Social.localUser is null!");
                    callback(false, "Social.localUser is null!");
                    return;
                }
                if (_authCallbacks != null)
                {
                    Debug.Log("SocialHelper.Authenticate recording callback.");
                    _authCallbacks.Enqueue(callback);
                }
                else
                {
                    Debug.LogError("SocialHelper.Authenticate: _authCallbacks is null!");
                }
            }
            // This allows at most one sign-in request at a time. Three calls made while one is
            // pending queue three callbacks and start no further request.
            if (!_authenticating)
            {
                _authenticating = true;
                Debug.Log("SocialHelper.Authenticate initiating authentication.");

                // The completion handler below delivers the result to every queued callback.
                Social.localUser.Authenticate(HandleAuthenticateWithError);
            }
            else
            {
                Debug.Log("SocialHelper.Authenticate is already authenticating, doing nothing.");
            }
        }

        private static void HandleAuthenticateWithError(bool success, string error)
        {
            Debug.LogFormat("SocialHelper.HandleAuthenticateWithError: Authenticate result: {0} {1}", success, error);
            Debug.LogFormat("SocialHelper.HandleAuthenticateWithError: Number of callbacks: {0}", _authCallbacks.Count);
            // Callbacks run in the order they were queued, each with the same success and error. A
            // callback that calls AuthenticateIfNecessary again while not signed in is queued
            // while the flag is still set, so this loop calls it with the same result.
            while (_authCallbacks.Count > 0)
            {
                Action<bool, string> callback = _authCallbacks.Dequeue();
                callback(success, error);
            }
            Debug.Log("SocialHelper.HandleAuthenticateWithError: Authentication callbacks finished.");
            // Cleared only after draining, so the next Authenticate call can start a fresh
            // request.
            _authenticating = false;
        }

        private static void HandleAuthenticate(bool success)
        {
            Debug.LogFormat("SocialHelper.HandleAuthenticate: Authenticate result: {0}", success);
            Debug.LogFormat("SocialHelper.HandleAuthenticate: Number of callbacks: {0}", _authCallbacks.Count);
            while (_authCallbacks.Count > 0)
            {
                Action<bool, string> callback = _authCallbacks.Dequeue();
                callback(success, null);
            }
            Debug.Log("SocialHelper.HandleAuthenticate: Authentication callbacks finished.");
            _authenticating = false;
        }
    }
}
