/*
 * Plays sound effects through the AudioController singleton, and only logs when no instance
 * exists. PlayEffect can load a missing effect from a deck's downloadable content and retry once.
 * The two coroutines halve the music category volume taken from the saved preference, wait out the
 * clip, then restore it. A static flag keeps Guise effects from overlapping, and a last method
 * instantiates a GameObject from an expansion asset bundle.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class EffectsHelper
    {
		#region Private Fields

		/// <summary>
		/// True while a PlayGuiseEffect coroutine is ducking music and waiting; any Guise call made
		/// meanwhile logs and plays nothing.
		/// </summary>
		private static bool _playingGuiseEffect;

		#endregion


        public static void PlaySelectEffect()
        {
        }

        public static void PlayErrorEffect()
        {
            PlayEffect(GameConstants.ErrorSoundID);
        }


        /// <summary>
        /// Returns null when no controller exists, when concurrency is disallowed and the effect is
        /// already playing, or when playback fails even after a content load attempt.
        /// </summary>
        public static AudioObject PlayEffect(string effectID, string deckIdentifier = null, bool allowConcurrent = true)
        {
            AudioObject audioObject = null;

            if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                // With allowConcurrent false, an effect that is still playing is skipped rather
                // than started a second time.
                var shouldPlayIfConcurrent = allowConcurrent || !AudioController.IsPlaying(effectID);
                if (shouldPlayIfConcurrent)
                {
                    audioObject = AudioController.Play(effectID);
                    if (audioObject == null) // try to load the sound effect in from the DLC
                    {
                        if (deckIdentifier != null)
                        {
                            // Playback is retried once, and only after a successful load.
                            var success = ResourceHelper.LoadEffect(effectID, deckIdentifier);
                            if (success)
                            {
                                audioObject = AudioController.Play(effectID);
                                if (audioObject == null)
                                {
                                    Debug.LogWarning("Couldn't play effect from DLC: " + effectID);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("Could not load effect from DLC: " + effectID + ", deck = " + deckIdentifier);
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Couldn't play effect: " + effectID);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("Imagine hearing sound effect: " + effectID);
            }

            return audioObject;
        }

        public static System.Collections.IEnumerator PlayEffectDuckingMusic(string effectID, string deckIdentifier = null)
        {
            if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                // The restore at the end uses this saved preference, not the current category
                // volume, so any level set during the wait is overwritten.
                var originalVolume = PlayerPrefsX.GetFloat(GameConstants.MusicVolumeKey, GameConstants.MusicVolumeDefaultValue);
                // At 0 the music is already silent, so both ducking and restoring are skipped; for
                // example, 0.8 drops to 0.4 during the clip and then returns to 0.8.
                if (originalVolume > 0f)
                {
                    var volume = originalVolume * 0.5f;
                    Debug.Log("Ducking music volume to " + volume);
                    AudioController.SetCategoryVolume(GameConstants.MusicCategory, volume);
                }

                var audioObject = PlayEffect(effectID, deckIdentifier);
                // With no audio object there is no wait, so the music is restored in the same
                // frame it was ducked.
                if (audioObject != null)
                {
                    yield return new WaitForSeconds(audioObject.clipLength);
                }

                if (originalVolume > 0f)
                {
                    AudioController.SetCategoryVolume(GameConstants.MusicCategory, originalVolume);
                }
            }
            else
            {
                Debug.Log("Imagine hearing sound effect ducking music: " + effectID);
            }
        }

        public static System.Collections.IEnumerator PlayGuiseEffect(string effectID, float probability = 1f)
        {
            // Unity's float range includes 1, so the default probability of 1 always plays; 0.25
            // plays about a quarter of the time.
            if (Random.Range(0f, 1f) <= probability)
            {
                if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
                {
                    if (!_playingGuiseEffect)
                    {
                        // The flag is set before the first yield so that a call started during the
                        // wait sees it.
                        _playingGuiseEffect = true;

                        var originalVolume = PlayerPrefsX.GetFloat(GameConstants.MusicVolumeKey, GameConstants.MusicVolumeDefaultValue);
                        if (originalVolume > 0f)
                        {
                            var volume = originalVolume * 0.5f;
                            Debug.Log("Ducking music volume to " + volume);
                            AudioController.SetCategoryVolume(GameConstants.MusicCategory, volume);
                        }

                        // Guise is passed as the deck identifier, so a missing effect is loaded
                        // from that deck's content.
                        var audioObject = PlayEffect(effectID, "Guise");
                        if (audioObject != null)
                        {
                            yield return new WaitForSeconds(audioObject.clipLength);
                        }

                        if (originalVolume > 0f)
                        {
                            AudioController.SetCategoryVolume(GameConstants.MusicCategory, originalVolume);
                        }

                        _playingGuiseEffect = false;
                    }
                    else
                    {
                        Debug.Log("Not playing two Guise effects at once!");
                    }
                }
                else
                {
                    Debug.Log("Imagine hearing Guise sound effect: " + effectID);
                }
            }
            else
            {
                Debug.Log("Imagine not actually hearing Guise sound effect: " + effectID);
            }
        }

        /// <summary>
        /// Returns null if no audio controller exists, the bundle can't be loaded, or the bundle
        /// lacks the named asset; otherwise returns a new instance of that asset.
        /// </summary>
        public static GameObject LoadExpansionEffectsController(string controllerName, string expansionIdentifier)
        {
            GameObject controller = null;
            if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                AssetBundle bundleOrNull = ResourceHelper.LoadAssetBundle(expansionIdentifier, false);
                if (bundleOrNull != null)
                {
                    GameObject ctrl = bundleOrNull.LoadAsset<GameObject>(controllerName);
                    if (ctrl != null)
                    {
                        controller = GameObject.Instantiate(ctrl);
                    }
                }
            }
            return controller;
        }
    }
}
