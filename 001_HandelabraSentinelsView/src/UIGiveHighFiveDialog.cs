/*
 * Presents a select-a-turn-taker decision as a row of high-five targets that the player drags a
 * hand sprite onto. ShowDecision records where the hand starts and creates one UIHighFiveTarget
 * per choice. Each target gets the hand object so its drop handler can choose that index. Clear
 * destroys those targets and puts the hand back. Update clamps the hand vertically every frame,
 * and DecisionAnswered tweens the hand onto the selected target before playing the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIGiveHighFiveDialog : UIDecisionDialog
	{
		public GameObject TargetPrefab;
		public UIWidget TargetContainer;
		public UISprite HandSprite;

		public int HandSpriteMaxY;
		public int HandSpriteMinY;

		public float AnimationTargetY = -170f;
	
		Vector3 _initialHandPosition;
		List<UIHighFiveTarget> _targets = new List<UIHighFiveTarget>();
	
		/// <summary>
		/// Keeps the dragged hand within the HandSpriteMinY to HandSpriteMaxY band. The x position
		/// is left free so the hand can reach any target.
		/// </summary>
		void Update()
		{
			Vector3 handPosition = HandSprite.transform.localPosition;
			if (handPosition.y > HandSpriteMaxY)
				handPosition.y = HandSpriteMaxY;
			else if (handPosition.y < HandSpriteMinY)
				handPosition.y = HandSpriteMinY;

			HandSprite.transform.localPosition = handPosition;
            UpdatePresentationText();
		}

		public override void Clear ()
		{
			base.Clear ();

			HandSprite.transform.localPosition = _initialHandPosition;

			foreach (UIHighFiveTarget target in _targets) {
				GameObject.Destroy (target.gameObject);
			}

			_targets.Clear ();
		}

		public override void ShowDecision (UIDecisionPresentation presentation)
		{
			_initialHandPosition = HandSprite.transform.localPosition;
			
			base.ShowDecision (presentation);
			SelectTurnTakerDecision decision = presentation.Decision as SelectTurnTakerDecision;

			// count is a float, so i/count divides without truncating. With three choices the
			// targets span 0–1/3, 1/3–2/3 and 2/3–1 of the container's width.
			int i = 0;
			float count = decision.Choices.Count ();
			foreach (TurnTaker turnTaker in decision.Choices) {
				GameObject targetObject = NGUITools.AddChild(TargetContainer.gameObject, TargetPrefab);
				UIHighFiveTarget target = targetObject.GetComponent<UIHighFiveTarget>();
				target.Configure(presentation, i, turnTaker, HandSprite.gameObject);
				_targets.Add(target);

				UIWidget widget = targetObject.GetComponent<UIWidget>();
				widget.SetAnchor(TargetContainer.transform);
				widget.leftAnchor.relative = i/count;
				widget.rightAnchor.relative = (i+1)/count;
				widget.ResetAndUpdateAnchors();

				i++;
			}

			BoxCollider collider = HandSprite.GetComponent<BoxCollider>();
			
			// When the player may not decide alone, the hand's collider is disabled so it cannot
			// be dragged, and the title is shown instead.
			if (!presentation.AllowedToMakeDecisionUnilaterally)
			{
				collider.enabled = false;
				titleLabel.gameObject.SetActive(true);
			}
			else
			{
				collider.enabled = true;
				titleLabel.gameObject.SetActive(false);
			}
			
			UpdatePresentationText();
		}

		public override IEnumerator DecisionAnswered ()
		{
			Debug.Log ("UIGiveHighFiveDialog DecisionAnswered");

			SelectTurnTakerDecision decision = _presentation.Decision as SelectTurnTakerDecision;
			// Targets were added in choice order, so the selected turn taker's index in Choices is
			// also its index in _targets.
			UIHighFiveTarget target = _targets.ElementAt (decision.Choices.IndexOf (decision.SelectedTurnTaker).Value);

			Vector3 pos = new Vector3(target.transform.localPosition.x, AnimationTargetY, 0f);
			HOTween.To (HandSprite.transform, 0.3f, new TweenParms ().Prop ("localPosition", pos));

			yield return new WaitForSeconds(0.2f);
			EffectsHelper.PlayEffect("HighFive", "Guise", true);
			yield return new WaitForSeconds(0.4f);
		}
	}
}
