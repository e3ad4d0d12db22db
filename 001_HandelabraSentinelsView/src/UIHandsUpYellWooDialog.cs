/*
 * Presents a yes/no decision as a hands widget inside a scroll view that the player drags up for
 * yes or down for no. Update chooses an answer once the scroll position crosses YesOffset or
 * NoOffset, and _answered blocks a second choice until Clear resets it. When the player cannot
 * decide alone, dragging is disabled and the Yes/No answer objects appear or hide as voting
 * applies. Otherwise the hands bounce at random intervals as a hint. DecisionAnswered plays a
 * sound, then tweens the view to the chosen end position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	public class UIHandsUpYellWooDialog : UIDecisionDialog
	{
		public UIScrollView ScrollView;
		public UIPanel ScrollViewPanel;
		public UIWidget HandsWidget;

		public UIDecisionAnswer YesAnswer;
		public UIDecisionAnswer NoAnswer;

		public int YesOffset;
		public int NoOffset;

		public UILabel OtherPlayersLabel;

		public int YesAnimationPosition;
		public int NoAnimationPosition;

		private bool _answered = false;

		private Vector3 _initialHandsPosition;

		private float _bounceTimer = 0.0f;

		private void Update ()
		{
			if (!_answered) {
                // This is checked every frame while the decision is unanswered. The flag is set
                // before Choose so the same threshold cannot fire twice.
                if (ScrollView.transform.localPosition.y >= YesOffset) {
                    Debug.Log("Woo!");
                    _answered = true;
                    YesAnswer.Choose(DecisionAnswerInteraction.DragDropped);
                }
				else if (ScrollView.transform.localPosition.y <= NoOffset) {
                    Debug.Log("Aww");
                    _answered = true;
                    NoAnswer.Choose(DecisionAnswerInteraction.DragDropped);
				}
			}

			if (_presentation != null && !_presentation.AllowedToMakeDecisionUnilaterally)
			{
				bool shouldBeVotingTitle = ShouldUseVotingTitle(_presentation);
				// The answer objects' active state records the current mode. The toggle and label
				// change therefore run only when the voting state flips, not every frame.
				if (shouldBeVotingTitle && !YesAnswer.gameObject.activeSelf)
				{
					EnableAFKAnswer(YesAnswer, true);
					EnableAFKAnswer(NoAnswer, true);

                    OtherPlayersLabel.text = _presentation.TextForVotingPlayers;	
				}
				else if (!shouldBeVotingTitle && YesAnswer.gameObject.activeSelf)
				{
					EnableAFKAnswer(YesAnswer, false);
					EnableAFKAnswer(NoAnswer, false);

					OtherPlayersLabel.text = _presentation.TextForOtherPlayers;
				}
			}

			else if (!_answered)
			{
				// Counts down the 5–10 second interval drawn by ResetBounceTimer. On reaching zero
				// the hands bounce and a new interval is drawn.
				_bounceTimer -= Time.deltaTime;
				if (_bounceTimer <= 0.0f)
				{
					BounceHands();
					ResetBounceTimer();
				}
			}
		}

		/// <summary>
		/// Runs after the scroll view has moved this frame and caps upward drags at
		/// YesAnimationPosition. Downward movement is not capped here.
		/// </summary>
		void LateUpdate()
		{
			Vector3 scrollViewPos = ScrollView.transform.localPosition;
			if (scrollViewPos.y > YesAnimationPosition)
			{
				Debug.Log("Too damn high!");
				scrollViewPos.y = YesAnimationPosition;
				ScrollView.transform.localPosition = scrollViewPos;
			}
		}

		private void ResetBounceTimer()
		{
			_bounceTimer = Random.Range(5.0f, 10.0f);
		}

		private void EnableAFKAnswer(UIDecisionAnswer answer, bool enabled)
		{
			answer.gameObject.SetActive(enabled);
		}

		void ResetOffset()
		{
            ScrollViewPanel.clipOffset = Vector2.zero;
            ScrollView.transform.localPosition = Vector3.zero;
            ScrollView.InvalidateBounds();
			HandsWidget.transform.localPosition = _initialHandsPosition;
		}

		public override IEnumerator DecisionAnswered ()
		{
			Debug.Log ("HandsUpYellWoo DecisionAnswered");
			// Disabling the scroll view stops further dragging while the answer tween runs.
			ScrollView.enabled = false;

			YesNoDecision yesNo = _presentation.Decision as YesNoDecision;
			bool woo = yesNo.Answer.Value;

			int yPosition = woo ? YesAnimationPosition : NoAnimationPosition;
			string sound = woo ? "Yes" : "No";
			
			EffectsHelper.PlayEffect("HandsUpYellWoo-" + sound, "Guise", true);

			Vector3 pos = ScrollView.transform.localPosition;
			pos.y = yPosition;
			yield return StartCoroutine (HOTween.To (ScrollView.transform, 0.3f, new TweenParms ().Prop ("localPosition", pos)).WaitForCompletion ());
			yield return new WaitForSeconds (0.3f);
		}

		public override void Clear ()
		{
			base.Clear ();

			ScrollView.enabled = true;
			ResetOffset ();

			_answered = false;
		}

		public override void ShowDecision (UIDecisionPresentation presentation)
		{
			_initialHandsPosition = HandsWidget.transform.localPosition;

			base.ShowDecision (presentation);
			YesAnswer.DecisionPresentation = presentation;
			NoAnswer.DecisionPresentation = presentation;

			if (!presentation.AllowedToMakeDecisionUnilaterally)
			{
				ScrollView.enabled = false;

				OtherPlayersLabel.gameObject.SetActive(true);
                OtherPlayersLabel.text = presentation.TextForOtherPlayers;
			}
			else
			{
				ScrollView.enabled = true;
				
				OtherPlayersLabel.gameObject.SetActive(false);
			}
			ResetBounceTimer();
		}

		public void BounceHands()
		{
			if (!ScrollView.isDragging && !_answered)
			{
				// This is a relative tween: the hands rise 30–50 units and yoyo back over two
				// loops, ending where they started.
				float bounceOffset = Random.Range(30.0f, 50.0f);
				TweenParms tweenParams = new TweenParms()
					.Prop("localPosition", Vector3.up * bounceOffset, true)
					.Ease(EaseType.EaseInOutCubic)
                    .Loops(2, LoopType.Yoyo);

				HOTween.To(HandsWidget.transform, 0.3f, tweenParams);
			}
		}
	}
}
