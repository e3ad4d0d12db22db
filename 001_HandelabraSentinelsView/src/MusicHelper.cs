/*
 * Starts, keeps or stops background music through the shared AudioController, and only logs when
 * no AudioController instance exists. The two Ensure methods first look at what is playing in the
 * music category. Matching music is left alone; anything else is stopped with the standard fade
 * before the new music starts. When a track will not play, they ask ResourceHelper to load it from
 * the given deck and try once more, returning false if that still fails.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.View;

namespace Handelabra.Sentinels.View
{
	public class MusicHelper
	{
		public MusicHelper()
		{
		}

        /// <summary>
        /// True only when an AudioController exists and reports a current music object.
        /// </summary>
        public static bool IsMusicPlaying()
        {
            bool isPlaying = false;

            if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                isPlaying = AudioController.GetCurrentMusic() != null;
            }

            return isPlaying;
        }

		/// Plays a background music if a music with the specified name isn't already playing.
		/// <param name="musicID">ID of the music.</param>
        /// <param name="deckIdentifier">Optional. Used to try and load the music from a specific deck, that might not be downloaded yet.</param>
		public static bool EnsureMusicIsPlaying(string musicID, string deckIdentifier = null)
		{
            // Stays true when the music is already playing, starts fine, or there is no
            // AudioController; it becomes false only when the deck load or the final play fails.
            bool success = true;

            if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                // Running in the unity editor, so no music
                Debug.Log("Imagine hearing music: " + musicID);
                return success;
            }

			AudioObject musicAudioObject = AudioController.GetCurrentMusic();

			float volume = 1f;
			// Stays 0 when nothing was playing; after a stop it carries the fade length into the
			// PlayMusic call.
			float fadeOutTime = 0f;
			bool needToFadeIn = true;

			List<AudioObject> playingMusic = AudioController.GetPlayingAudioObjectsInCategory(GameConstants.MusicCategory, false);
			if (playingMusic.Count > 0)
			{
				// Music counts as already playing only when every playing music object has this
				// ID; one stray track makes the whole category stop and restart.
				if (playingMusic.All(o => o.audioID == musicID))
				{
					needToFadeIn = false;
				}
				else
				{
					AudioController.StopCategory(GameConstants.MusicCategory, GameConstants.MusicFadeOutTime);
					fadeOutTime = GameConstants.MusicFadeOutTime;
				}
			}
			if (needToFadeIn)
			{
				musicAudioObject = AudioController.PlayMusic(musicID, volume, fadeOutTime);
                if (musicAudioObject == null)
                {
                    // Without a deck there is nothing to load, so a failed play is final.
                    if (deckIdentifier != null)
                    {
                        bool loaded = ResourceHelper.LoadMusic(musicID, deckIdentifier);
                        if (loaded)
                        {
                            musicAudioObject = AudioController.PlayMusic(musicID, volume, fadeOutTime);
                            if (musicAudioObject == null)
                            {
                                Debug.LogWarning("Couldn't play music from DLC: " + musicID + ", " + deckIdentifier);
                                success = false;
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Could not load music from DLC, deck = " + deckIdentifier);
                            success = false;
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Couldn't play music: " + musicID);
                        success = false;
                    }
                }
			}

            return success;
		}

        /// Plays a mixed song using the song parts of the villain decks provided. If the exact mix is already playing then nothing happens.
        /// <param name="villainDeckIdentifiers">Ordered list of villain deck identifiers to play as the mixed song.</param>
        public static bool EnsureVillainTeamMusicIsPlaying(IEnumerable<string> villainDeckIdentifiers)
        {
            // A failing part sets the result to false, but the remaining parts are still
            // attempted.
            bool success = true;

            if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                // Running in the unity editor, so no music
                Debug.Log("Imagine hearing villain team music: " + villainDeckIdentifiers.ToRecursiveString(", "));
                return success;
            }

            float volume = 1f;
            float fadeOutTime = 0f;
            float partFadeInTime = 0.25f;
            bool needToFadeIn = true;

            List<AudioObject> playingMusic = AudioController.GetPlayingAudioObjectsInCategory(GameConstants.MusicCategory, false);
            if (playingMusic.Count > 0)
            {
                // The mix is kept when each playing music object's ID contains at least one given
                // identifier. Order and part are not compared, so both ["X", "Y"] and ["Y", "X"]
                // keep a playing X/Y mix.
                if (playingMusic.All(o => villainDeckIdentifiers.Any(v => o.audioID.Contains(v))))
                {
                    needToFadeIn = false;
                }
                else
                {
                    AudioController.StopCategory(GameConstants.MusicCategory, GameConstants.MusicFadeOutTime);
                    fadeOutTime = GameConstants.MusicFadeOutTime;
                }
            }
            if (needToFadeIn)
            {
                // Part i goes to the i-th identifier. With ["X", "Y"], EndGame-XCharacter-Melody
                // and EndGame-YCharacter-Harmony play, and the other three parts log that no
                // villain is set; identifiers after the fifth are ignored.
                string[] songParts = { "Melody", "Harmony", "Rhythm", "Extra", "Extra" };
                for (int i = 0; i < songParts.Length; ++i)
                {
                    string deck = villainDeckIdentifiers.ElementAtOrDefault(i);
                    if (deck != null)
                    {
                        string trackName = string.Format("EndGame-{0}Character-{1}", deck, songParts[i]);
                        Debug.Log("Music ID is " + trackName);

                        AudioObject trackAudioObject = AudioController.Play(trackName, volume, fadeOutTime);
                        if (trackAudioObject == null)
                        {
                            bool loaded = ResourceHelper.LoadMusic(trackName, deck);
                            if (loaded)
                            {
                                trackAudioObject = AudioController.Play(trackName, volume, fadeOutTime);
                                if (trackAudioObject == null)
                                {
                                    Debug.LogWarning("Couldn't play music from DLC: " + trackName + ", " + deck);
                                    success = false;
                                }
                            }
                            else
                            {
                                Debug.LogWarning("Could not load music from DLC, deck = " + deck);
                                success = false;
                            }
                        }

                        if (trackAudioObject != null)
                        {
                            // Each part that plays fades in over partFadeInTime, whether it
                            // started on the first try or after the deck load.
                            trackAudioObject.FadeIn(partFadeInTime);
                        }
                    }
                    else
                    {
                        Debug.Log("No villain for part: " + songParts[i]);
                    }
                }

                return success;
            }

            return success;
        }

		/// Stops all audio effects and Music
		public static void FadeOutMusicAndEffects()
		{
            if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                // Running in the unity editor, so no music
                Debug.Log("Imagine the music fading out...");
                return;
            }

			// Stops every audio object, not only music, using the music fade-out time.
			AudioController.StopAll(GameConstants.MusicFadeOutTime); // Add a fade out
		}

		/// Stop the current music
		public static void StopMusic()
		{
            if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                // Running in the unity editor, so no music
                Debug.Log("Imagine the music stopping.");
                return;
            }

			// No fade time is passed here, unlike the stop in the Ensure methods.
			AudioController.StopCategory(GameConstants.MusicCategory);
		}
	}
}
