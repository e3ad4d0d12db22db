/*
 * Shows a game difficulty as a label and a coloured sprite, worked out from two flags: both set
 * gives ultimate, challenge alone gives challenge, advanced alone gives advanced, and neither
 * gives standard. Start applies the flags set on the component, and UpdateDifficultyIndicator
 * stores new flags before the two getters read them back.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	public class DifficultyElement : MonoBehaviour
	{
		public UILabel DifficultyLabel;
		public UISprite DifficultyColor;
		public bool advanced;
		public bool challenge;

		private void Start()
		{
			UpdateDifficultyIndicator (advanced, challenge);
		}

		public string GetDifficultyString ()
		{
			string label;
			if (advanced && challenge) {
				label = GameConstants.UltimateDifficulty;
			} else if (challenge) {
				label = GameConstants.ChallengeDifficulty;
			} else if (advanced) {
				label = GameConstants.AdvancedDifficulty;
			} else {
				label = GameConstants.StandardDifficulty;
			}

			return label;
		}

		public Color GetDifficultyColor ()
		{
			Color color;
			if (advanced && challenge) {
				color = GameConstants.UltimateDifficultyColor;
			} else if (challenge) {
				color = GameConstants.ChallengeDifficultyColor;
			} else if (advanced) {
				color = GameConstants.AdvancedDifficultyColor;
			} else {
				color = GameConstants.StandardDifficultyColor;
			}

			return color;
		}

		/// <summary>
		/// The label and colour are always written, but the whole game object is then hidden for
		/// standard difficulty, so only non-standard levels stay visible.
		/// </summary>
		public virtual void UpdateDifficultyIndicator(bool adv, bool cha)
		{
			advanced = adv;
			challenge = cha;
			
			bool enabled = true;
			string label = GetDifficultyString ();
			Color color = GetDifficultyColor ();
			if (!advanced && !challenge) {
				enabled = false;
			}

			DifficultyLabel.text = label;
			DifficultyColor.color = color;

			gameObject.SetActive(enabled);
		}
	}
}
