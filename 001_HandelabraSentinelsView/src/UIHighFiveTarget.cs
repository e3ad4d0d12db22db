/*
 * Sets up one high-five target for a turn taker. It binds the decision answer to the presentation
 * and index, loads the character's texture, tints the button from the turn taker's background
 * colour, and remembers the hand object.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIHighFiveTarget : MonoBehaviour
	{
		public UITexture CutoutTexture;
		public UISprite BackgroundSprite;
		public UIDecisionAnswer DecisionAnswer;
		public GameObject HandObject;
		public UIButton Button;

		public void Configure(UIDecisionPresentation presentation, int answerIndex, TurnTaker turnTaker, GameObject handObject)
		{
			DecisionAnswer.DecisionPresentation = presentation;
			DecisionAnswer.AnswerIndex = answerIndex;
			ResourceHelper.LoadYesNoDialogTexture (CutoutTexture, turnTaker.CharacterCard);

			Button.SetDynamicColors (HexColor.HexToRGB (turnTaker.BackgroundColor), 0.5f, 0.97f);

			HandObject = handObject;
		}

		public void OnDragOver (GameObject gameObject)
		{
		}

		public void OnDragOut (GameObject gameObject)
		{
		}

		public void OnDrop (GameObject gameObject)
		{
			// Only a drop of the configured hand chooses this answer; other dragged objects are
			// ignored.
			if (gameObject == HandObject) {
				DecisionAnswer.Choose (DecisionAnswerInteraction.DragDropped);
			}
		}
	}
}
