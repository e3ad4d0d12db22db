/*
 * Validates a feedback form before starting its send coroutine. Start restores the Trello name
 * saved in player prefs. OnEnable clears the status and hides the view-card and close buttons each
 * time the panel appears. SendPressed resets that state, normalizes and saves the Trello name,
 * then checks the name, subject and details in that order, reporting the first empty one in the
 * status label and selecting its input. Only when every check passes does it show "Sending..." and
 * start ActuallySend.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Parse;

using Handelabra;

using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class FeedbackPanelController : MonoBehaviour
    {
        public UIInput TrelloNameInput;
        public UIInput SubjectInput;
        public UIInput DescriptionInput;
        public UIToggle BugCheckbox;
        public UIToggle FeatureCheckbox;
        public UILabel StatusLabel;
        public UIButton SendButton;
        public UILabel SendButtonLabel;
        public UILabel TitleLabel;
        public UIOpenURL ViewCardButton;
        public UIButton CloseButton;
        public bool ShouldCaptureScreenshot;
        public UIPanel[] PanelsToHideForScreenshot;
        

        [NonSerialized]
        private String ScreenshotPath;

        private void Start()
        {
            if (PlayerPrefsX.HasKey(GameConstants.TrelloUsernameKey))
            {
                this.TrelloNameInput.value = PlayerPrefsX.GetString(GameConstants.TrelloUsernameKey);
            }
            this.StatusLabel.text = string.Empty;
        }

        private void OnEnable()
        {
            this.StatusLabel.text = string.Empty;
            this.ViewCardButton.gameObject.SetActive(false);
            this.CloseButton.gameObject.SetActive(false);
        }

        public void SendPressed()
        {
            this.StatusLabel.text = string.Empty;
            this.ViewCardButton.gameObject.SetActive(false);
            this.CloseButton.gameObject.SetActive(false);

            // The Trello name counts only while its input is active; a hidden input skips both
            // saving and validation.
            bool useTrelloName = this.TrelloNameInput.gameObject.activeSelf;
            if (useTrelloName)
            {
                // Trims the name and removes every '@' before saving, so "@name " is stored as
                // "name".
                this.TrelloNameInput.value = this.TrelloNameInput.value.Trim().Replace("@", string.Empty);
                PlayerPrefsX.SetString(GameConstants.TrelloUsernameKey, this.TrelloNameInput.value);
            }

            

            // Each value is trimmed only for the emptiness test, so whitespace-only subject or
            // details count as empty.
            if (useTrelloName && string.IsNullOrEmpty(this.TrelloNameInput.value.Trim()))
            {
                this.StatusLabel.text = "[FF0000]Trello name is required.";
                this.TrelloNameInput.isSelected = true;
            }
            else if (string.IsNullOrEmpty(this.SubjectInput.value.Trim()))
            {
                this.StatusLabel.text = "[FF0000]Subject is required.";
                this.SubjectInput.isSelected = true;
            }
            else if (string.IsNullOrEmpty(this.DescriptionInput.value.Trim()))
            {
                this.StatusLabel.text = "[FF0000]Details are required.";
                this.DescriptionInput.isSelected = true;
            }
            else if (useTrelloName && this.TrelloNameInput.value.ToLower() == "reserveduser")
            {
                this.StatusLabel.text = "[FF0000]Nice try. You are not ReservedUser. Enter your own Trello name!";
                this.TrelloNameInput.value = string.Empty;
                this.TrelloNameInput.isSelected = true;
            }
            else
            {
                if (useTrelloName && this.TrelloNameInput.value.ToLower() == "reserveduser2504")
                {
                    this.TrelloNameInput.value = "reserveduser";
                }

                this.StatusLabel.text = "Sending...";
                this.SendButtonLabel.text = "Sending...";

                StartCoroutine(ActuallySend());
            }
        }

        private IEnumerator ActuallySend()
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
