/*
 * Plays the shared select sound effect whenever OnClick is invoked here.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class PlaySelectSoundOnClick : MonoBehaviour
	{
		public void OnClick ()
		{
			EffectsHelper.PlaySelectEffect();
		}
	}
}
