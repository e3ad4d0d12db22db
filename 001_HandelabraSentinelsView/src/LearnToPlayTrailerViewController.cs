/*
 * Plays a trailer through a mobile movie texture shown on a UI raw image, with audio from a
 * separate source.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Handelabra.Sentinels.View
{
	public class LearnToPlayTrailerViewController : MonoBehaviour
	{
		public RawImage MovieImage;

		public AudioSource MovieAudio;

		public MMT.MobileMovieTexture MobileTexture;

		private void Start()
		{
			MusicHelper.FadeOutMusicAndEffects();

			MovieImage.material = MobileTexture.MovieMaterial[0];
			StartCoroutine(LoadMobileMovie());
		}

		public void StopMovie()
		{
			MovieAudio.Stop();
			MobileTexture.Stop();
		}

		private IEnumerator LoadMobileMovie()
		{
			// Waits one frame after the material is assigned, then starts video and audio
			// together.
			yield return null;
			MobileTexture.Play();
			MovieAudio.Play();
		}
	}
}
