using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.Sentinels.View
{
	public class TextChatWindow : MonoBehaviour
	{
		#region Teardown
		private void Destroy()
		{
			if (MultiplayerManager.Initialized && MultiplayerManager.Instance.TextChatManager != null)
			{
				MultiplayerManager.Instance.TextChatManager.OnTextChatMessage -= HandleOnTextChatMessage;
			}
		}
        #endregion
        
        #region Startup
		private void Start()
		{
			if (GameConstants.IsLandscape)
			{
				float scaleFactor = 1.0f;
				//Increase the scale factor for larger screens.
				if (Screen.height > 800)
				{
					Canvas.scaleFactor = 1.5f;
					scaleFactor = 1f / Canvas.scaleFactor;
				}

				const float HEIGHT_PERCENT_FOR_DEFAULT_PANEL = 0.65f;
				float panelHeight = Screen.height * HEIGHT_PERCENT_FOR_DEFAULT_PANEL;

				//Default to full size.
				float width = Panel.sizeDelta.x;
				float height = Panel.sizeDelta.y;
				if (PlayerPrefsX.HasKey(GameConstants.MultiplayerChatWindowWidthKey))
				{
					width = PlayerPrefsX.GetFloat(GameConstants.MultiplayerChatWindowWidthKey);
					height = PlayerPrefsX.GetFloat(GameConstants.MultiplayerChatWindowHeightKey);
				}
				else
				{
					float leftoverPIDHeight = Screen.height - (panelHeight);
					height = leftoverPIDHeight * scaleFactor;
				}
				Vector2 oldSize = Panel.sizeDelta;
				Panel.sizeDelta = new Vector2(width, height);
				ResizeControl.ClampToWindow(oldSize);

				float x = Panel.localPosition.x;
				float y = Panel.localPosition.y;
				if (PlayerPrefsX.HasKey(GameConstants.MultiplayerChatWindowXKey))
				{
					x = PlayerPrefsX.GetFloat(GameConstants.MultiplayerChatWindowXKey);
					y = PlayerPrefsX.GetFloat(GameConstants.MultiplayerChatWindowYKey);
				}
				else
				{
					//Place the panel partially offscreen. This is because default resolution is designed around having the players health bar visible.
					y = (panelHeight * scaleFactor) - (height / 4);
				}

				Panel.localPosition = new Vector3(x, y, Panel.localPosition.z);
				DragControl.ClampToWindow();
			}
			else // GameConstants.IsPortrait
			{
				CanvasScaler scaler = Canvas.GetComponent<CanvasScaler>();
				Vector2 canvasReferenceResolution = new Vector2(540f, 960f);
				scaler.referenceResolution = canvasReferenceResolution;
				int textChatWindowHeight = Mathf.FloorToInt(canvasReferenceResolution.y/2f);
				int textChatWindowWidth = Mathf.FloorToInt(canvasReferenceResolution.x + 2);
				
				Panel.localPosition = new Vector3(-textChatWindowWidth/2, canvasReferenceResolution.y - textChatWindowHeight + 2);
				Panel.sizeDelta = new Vector2(textChatWindowWidth, textChatWindowHeight);
				
				DragControl.gameObject.SetActive(false);
                ResizeControl.gameObject.SetActive(false);
			}

            if (MultiplayerManager.IsInRoom)
			{
				MultiplayerManager.Instance.TextChatManager.OnTextChatMessage += HandleOnTextChatMessage;

				TitleLabel.text = MultiplayerManager.RoomName;
				Refresh();
            }
        }
        #endregion
        
        #region Update
        private void Update()
        {
            if (Panel.gameObject.activeSelf)
            {                
                bool showReassignHeroesButton = MultiplayerManager.IsRoomMaster && UIGameView.Instance != null;
                ReassignHeroesButton.gameObject.SetActive(showReassignHeroesButton);

                //Only show the AFK button if in game view (since it clears the turn taker controllers).
                bool showAFKButton = UIGameView.Instance != null;
                AFKButton.gameObject.SetActive(showAFKButton);
                AFKButton.image.color = MultiplayerManager.IsAfk() ? Color.green : Color.white;

                if (GameConstants.IsPortrait)
                {
					AdjustToKeyboard();
                }

                if (MenuController.ShouldGoBack(this))
                {
                    Close();
                }
            }
        }
        
        private void AdjustToKeyboard()
        {
            if (TouchScreenKeyboard.isSupported && TouchScreenKeyboard.visible)
            {
                //The desired height of the chat window: take the keyboard into account.
                float keyboardheight = TouchScreenKeyboard.area.height;
#if !UNITY_EDITOR && UNITY_ANDROID
					if (keyboardheight <= 0)
					{
						keyboardheight = GetAndroidKeyboardHeight() + 125;
					}
#endif
                if (keyboardheight > 0)
                {
                    float screenFraction = 1f - (keyboardheight / (float)Screen.height);
                    float canvasHeight = 960; //This should correspond with the reference resolution, or check in code.
                    int textChatPanelHeight = Mathf.FloorToInt(screenFraction * canvasHeight);
                    Panel.sizeDelta = new Vector2(Panel.sizeDelta.x, textChatPanelHeight);
                }
            }
        }

#if !UNITY_EDITOR && UNITY_ANDROID
			//http://stackoverflow.com/questions/28332377/find-out-the-keyboard-size-on-unity
			private int GetAndroidKeyboardHeight()
			{
				using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					AndroidJavaObject view = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");

					using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
					{
						view.Call("getWindowVisibleDisplayFrame", rect);
						return Screen.height - rect.Call<int>("height");
					}
				}
			}
#endif
        #endregion

        #region Event Handlers
        public void SendTextChatMessage(string message)
        {
            if (MultiplayerManager.IsInRoom && !string.IsNullOrEmpty(message))
            {
                Analytics.LogEvent("Multiplayer Text Chat Send Message", false, false);
                MultiplayerManager.SendTextChatMessage(message);
                Refresh();
            }
            else
            {
                Debug.LogWarning("SendTextChatMessage: not in room!");
            }
            
            MessageTextField.text = string.Empty;
			
			//It is assumed that we do not want to touch-to-dismiss the text chat when using a touch keyboard.
			if (!TouchScreenKeyboard.isSupported)
			{
				//Make the text field active again.
				StartCoroutine(FocusTextFieldNextFrame());
			}
        }
        
        public void Refresh(bool scrollToBottom = true, bool animated = false)
        {
            //Note, refresh is sometimes called while the window is still deactivated.
            // Scrolling to a particular location will not work unless the window is active.
            // scrollToBottom is expensive because it executes a full refresh to update derived table view properties.
            if (this.gameObject.activeSelf)
            {
                if (scrollToBottom)
                {
                    //Scroll to the bottom so that the latest $Count messages are on the screen.
                    //Must do this before and after a refresh to avoid some visual artifacts.
                    ScrollToBottom(animated);
                }

                TableViewController.TableView.ReloadData();

                if (scrollToBottom)
                {
                    ScrollToBottom(animated);
                }
            }
        }

		private IEnumerator FocusTextFieldNextFrame()
		{
			//We must wait a frame before we can make the text field active again.
			yield return null;
			MessageTextField.ActivateInputField();
		}

        private void ScrollToBottom(bool animated = false)
        {
            TableViewController.TableView.scrollY = TableViewController.TableView.scrollableHeight;
        }

        public void OnMessageTextFieldEndEdit(string text)
        {
            Debug.Log("OnMessageTextFieldEndEdit: " + text);
            Debug.Log("Was cancelled: " + MessageTextField.wasCanceled);
            
			bool enterPressed = Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter);
            Debug.Log("Enter pressed: " + enterPressed);
            
			bool shouldSendMessage = false;
            if (!MessageTextField.wasCanceled && !string.IsNullOrEmpty(text))
            {
                shouldSendMessage = true;
            }
            if (shouldSendMessage)
            {
                SendTextChatMessage(text);
            }
        }
		
		public void SendTextChatMessage()
		{
			SendTextChatMessage(MessageTextField.text);
		}
		
		public void ToggleVisible()
		{
			bool isVisible = !Panel.gameObject.activeSelf;
			
			Panel.gameObject.SetActive(isVisible);
			BackgroundImage.gameObject.SetActive(isVisible);

			if (isVisible)
			{
				MultiplayerManager.Instance.TextChatManager.MarkAllRead();

				//Refresh and scroll the text area to the bottom.
				Refresh();

				HandleShow();
			}
			else
			{
				EnableNGUI(true);
				MenuController.UnregisterForBackButton(this);
			}
		}

		private void HandleShow()
		{
			if (!TouchScreenKeyboard.isSupported)
			{
				//Make the text field active, to arm it for enter keypress.
				StartCoroutine(FocusTextFieldNextFrame());
			}

			EnableNGUI(false);
			MenuController.RegisterForBackButton(this);
        }

		private void OnEnable()
		{
			MultiplayerManager.Instance.TextChatManager.MarkAllRead();

			HandleShow();
		}

		public void Close()
		{
            Analytics.LogEvent("Multiplayer Text Chat Hide", false, false);
			ToggleVisible();
		}

        public void ToggleAFK()
        {
            Analytics.LogEvent("Multiplayer Toggle AFK", false, false);

			bool isAfk = MultiplayerManager.IsAfk();
            MultiplayerManager.SetAfk(!isAfk, null);
        }

        public void ReassignHeroes()
        {
            if (UIGameView.Instance != null && MultiplayerManager.IsRoomMaster && !UIGameView.Instance.ReassignHeroesPanel.gameObject.activeSelf)
            {
                //Show the reassign heroes panel.
                UIGameView.Instance.ReassignHeroesPanel.ShowForAllHeroes();
                
                //Hide the text chat window.
                ToggleVisible();
            }
        }
		
		private void HandleOnTextChatMessage(TextChatMessage message)
		{
			if (this != null && gameObject != null && gameObject.activeSelf && Panel.gameObject.activeSelf)
			{
				message.MarkAsRead();

				Refresh();
			}
		}

        public static void SavePosition(float x, float y)
        {
            Debug.Log("Saving Position: " + x + ", " + y);
            PlayerPrefsX.SetFloat(GameConstants.MultiplayerChatWindowXKey, x);
            PlayerPrefsX.SetFloat(GameConstants.MultiplayerChatWindowYKey, y);
        }
        
        public static void SaveSize(float width, float height)
        {
            Debug.Log("Saving Size: " + width + ", " + height);
            PlayerPrefsX.SetFloat(GameConstants.MultiplayerChatWindowWidthKey, width);
            PlayerPrefsX.SetFloat(GameConstants.MultiplayerChatWindowHeightKey, height);
        }

        private void EnableNGUI(bool enabled)
        {
            if (_nguiCamera == null && UICamera.mainCamera != null)
            {
                _nguiCamera = UICamera.mainCamera.GetComponent<UICamera>();
            }

            if (_nguiCamera != null)
            {
				_nguiCamera.enabled = enabled; 
				UICustomKeyBinding.GlobalEnabled = enabled;
            }
        }
        #endregion
        
        #region Properties
        public Canvas Canvas;
        public RectTransform Panel;
        public InputField MessageTextField;
        public TextChatTableViewController TableViewController;
        public Text TitleLabel;
        public Button AFKButton;
        public Image AFKHighlightImage;
		public Button ReassignHeroesButton;
        public ResizePanel ResizeControl;
        public DragPanel DragControl;
        public Image BackgroundImage;
        private UICamera _nguiCamera;
        #endregion
	}
}
