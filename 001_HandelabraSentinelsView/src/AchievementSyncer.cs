/*
 * A single persistent component that runs achievement syncing as a state machine, advancing at
 * most one step per frame in Update. After a short delay it asks SocialHelper to authenticate,
 * then loads the achievement descriptions, then the player's achievements, then passes both arrays
 * to AchievementHelper.SyncVariantAchievements. Each asynchronous callback moves _state forward,
 * while the Authenticating and Loading states only wait. If authentication fails or a load returns
 * null, _state stays in its waiting state, so nothing is retried in that run. Done has no case, so
 * Update then does nothing.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Handelabra.Sentinels.View
{
    // This object should live across scene changes, and contact the achievement server shortly after the game starts.
    // Each run through the game attempts to authenticate only once, regardless of whether it succeeds.
    public class AchievementSyncer : MonoBehaviour
    {
        public enum SyncState { Start, Authenticating, Authenticated, LoadingDescriptions, LoadedDescriptions, LoadingAchievements, LoadedAchievements, Syncing, Done }

        private static AchievementSyncer _instance;

        private SyncState _state;
        private IAchievementDescription[] _descriptions;
        private IAchievement[] _achievements;
        /// <summary>
        /// Seconds to wait in the Start state before authenticating; at about 60 frames per second,
        /// 0.1 takes roughly six frames to fall below zero.
        /// </summary>
        private float _authTimeout = 0.1f;

        private void Awake()
        {
            // A second syncer, for example from reloading a scene that contains one, destroys its
            // own GameObject so only the first instance keeps running.
            if (_instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(this);
        }

        private void Update()
        {
            // Only the kept instance may drive the state machine.
            if (_instance != this)
                return;

            switch (_state)
            {
                case SyncState.Start:
                    _authTimeout -= Time.deltaTime;
                    if (_authTimeout < 0f)
                    {
                        // The state changes before the call so later frames do not authenticate
                        // again while the callback is pending; on failure the state stays here for
                        // good.
                        _state = SyncState.Authenticating;
                        Debug.Log("AchievementSyncer calling AuthenticateIfNecessary...");
                        SocialHelper.AuthenticateIfNecessary((success, error) =>
                        {
                            if (success)
                                _state = SyncState.Authenticated;
                        });
                    }
                    break;
                case SyncState.Authenticating:
                    break;
                case SyncState.Authenticated:
                    // The state is set before the load so the next frames wait instead of starting
                    // a second load; the callback then moves it to LoadedDescriptions.
                    _state = SyncState.LoadingDescriptions;
                    Debug.Log("AchievementSyncer calling LoadAchievementDescriptions...");
                    UnityEngine.Social.LoadAchievementDescriptions(descriptions =>
                    {
                        _descriptions = descriptions;

                        // A null result leaves the state at LoadingDescriptions, which stops the
                        // sequence.
                        if (descriptions != null)
                        {
                            _state = SyncState.LoadedDescriptions;
                        }
                        else
                        {
                            Debug.LogError("LoadAchievementDescriptions returned null!");
                        }
                    });
                    break;
                case SyncState.LoadingDescriptions:
                    break;
                case SyncState.LoadedDescriptions:
                    _state = SyncState.LoadingAchievements;
                    Debug.Log("AchievementSyncer calling LoadAchievements...");
                    UnityEngine.Social.LoadAchievements(achievements =>
                    {
                        _achievements = achievements;

                        if (achievements != null)
                        {
                            _state = SyncState.LoadedAchievements;
                        }
                        else
                        {
                            Debug.LogError("LoadAchievements returned null!");
                        }
                    });
                    break;
                case SyncState.LoadedAchievements:
                    _state = SyncState.Syncing;
                    Debug.Log("AchievementSyncer calling SyncVariantAchievements...");
                    // The sync runs inside this call, so the state reaches Done in the same frame.
                    AchievementHelper.SyncVariantAchievements(_descriptions, _achievements);
                    _state = SyncState.Done;
                    break;

            }
        }

    }
}
