/*
 * Shows a yes/no decision with the hero's character texture, a question label and two buttons,
 * where Yes maps to answer index 1 and No to index 0. ShowDecision sets up the question, texture,
 * button enabling and answers. A click either chooses straight away or, when the player may decide
 * alone, animates the buttons and chooses after the fade duration. Clear undoes the animation and
 * unloads the texture.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIYesNoDialog : UIDecisionDialog
	{
		public UIFadePanel fadeWidget;
		public UITexture characterTexture;
		public UILabel questionLabel;

		public UISprite YesButton;
		public UIDecisionAnswer YesAnswer;

		public UISprite NoButton;
		public UIDecisionAnswer NoAnswer;
		
		[System.NonSerialized]
		protected YesNoDecision yesNoDecision;

		private string yesNormalSpriteName;
		private string noNormalSpriteName;
		
		public override void Clear()
		{
			base.Clear();

			MemoryHelper.UnloadTexture(characterTexture);

			// Removes the tween components added by TweenScale.Begin and TweenAlpha.Begin, then
			// restores full alpha and unit scale, so the next showing starts unanimated.
			foreach (UISprite sprite in new UISprite[] {YesButton, NoButton})
			{
				UITweener[] tweeners = sprite.GetComponents<UITweener>();
				foreach (UITweener t in tweeners)
				{
					GameObject.Destroy(t);
				}

				sprite.alpha = 1f;
				sprite.transform.localScale = Vector3.one;
			}

			if (yesNormalSpriteName != null)
			{
				YesButton.spriteName = yesNormalSpriteName;
			}
			if (noNormalSpriteName != null)
			{
				NoButton.spriteName = noNormalSpriteName;
			}
		}
		
		public override void ShowDecision(UIDecisionPresentation presentation)
		{
			base.ShowDecision(presentation);
			// The normal sprite names are captured once, on first showing, before any click can
			// swap in a pressed sprite. Clear restores them from these fields.
			if (yesNormalSpriteName == null)
			{
				yesNormalSpriteName = YesButton.spriteName;
			}
			if (noNormalSpriteName == null)
			{
				noNormalSpriteName = NoButton.spriteName;
			}
			yesNoDecision = presentation.Decision as YesNoDecision;
			UpdateQuestionLabel(presentation);

			fadeWidget.StartFadeIn();

			if (yesNoDecision.HeroTurnTakerController != null)
			{
				TurnTaker turnTaker = yesNoDecision.HeroTurnTakerController.TurnTaker;
				ResourceHelper.LoadYesNoDialogTexture(characterTexture, turnTaker.CharacterCard);
			}
			else
			{
				Debug.LogWarning("YesNoDialog shown without a hero!");
			}

			if (presentation.RestrictedAnswerIndex.HasValue)
			{
				// Index 1 is the Yes answer (see AnswerIndex below), so a restriction of 1 enables
				// only Yes and any other value enables only No.
				bool canSelectYes = presentation.RestrictedAnswerIndex.Value == 1;

				YesButton.GetComponent<UIButton>().isEnabled = canSelectYes;
				NoButton.GetComponent<UIButton>().isEnabled = !canSelectYes;
				
				if (UIGameView.Instance.IsTutorialMode)
				{
					UIGameView.Instance.ShowTutorialHintArrow(YesButton.gameObject, presentation);
				}
			}
			else
			{
				YesButton.GetComponent<UIButton>().isEnabled = true;
				NoButton.GetComponent<UIButton>().isEnabled = true;
			}

			YesAnswer.DecisionPresentation = presentation;
			YesAnswer.AnswerIndex = 1;

			NoAnswer.DecisionPresentation = presentation;
			NoAnswer.AnswerIndex = 0;
		}
		
		private IEnumerator StressTestChooseAnswer(IDecision decision)
		{
			yield return new WaitForSeconds(1f);
			decision.ChooseIndex(1);
		}
		
		public void YesButtonClicked()
		{
			AnimateButtons(YesAnswer, YesButton, NoButton, "YesPressed");
		}
		
		public void NoButtonClicked()
		{
			AnimateButtons(NoAnswer, NoButton, YesButton, "NoPressed");
		}

		void AnimateButtons(UIDecisionAnswer answer, UISprite chosen, UISprite notChosen, string spriteName)
		{
			// Without unilateral authority the answer is chosen at once with no animation, leaving
			// the buttons in their normal look.
			if (answer.DecisionPresentation.AllowedToMakeDecisionUnilaterally)
			{
				chosen.spriteName = spriteName;
			
				float duration = GameConstants.YesNoDialogButtonFadeDuration;
				TweenScale.Begin(chosen.gameObject, duration, new Vector3(1.3f, 1.3f, 1.3f));
				TweenAlpha.Begin(notChosen.gameObject, duration, 0f, 0f);
			
				// Choosing after the delay lets the scale-up and fade finish first. The tutorial
				// arrow is removed only on this path.
				StartCoroutine(ChooseAnswerAfterDelay(answer, duration));
			}
			else
			{
				answer.Choose(DecisionAnswerInteraction.Click);
			}
		}
		
		private IEnumerator ChooseAnswerAfterDelay(UIDecisionAnswer answer, float delay)
		{
			yield return new WaitForSeconds(delay);
			answer.Choose(DecisionAnswerInteraction.Click);

			UIGameView.Instance.RemoveTutorialHintArrow();
		}

        public override void UpdatePresentationText()
        {
            if (_presentation != null)
            {
                _presentation.UpdatePresentationText();
                UpdateQuestionLabel(_presentation);
            }
        }

        void UpdateQuestionLabel(UIDecisionPresentation presentation)
        {
            string questionText = presentation.Question;
            if (ShouldUseVotingTitle(presentation))
            {
                questionText = presentation.TextForVotingPlayers;
            }

            // Wraps the text in NGUI colour markup so it renders in black.
            questionLabel.text = "[000000]" + questionText + "[-]";
        }

	}
}
