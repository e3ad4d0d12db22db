using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Game board button of the text chat: shows the number of unread messages and opens or
    /// closes the chat window.
    /// </summary>
    public class UITextChatButton : MonoBehaviour
    {
        public TextChatWindow TextChatWindow;
        public UILabel UnreadCountLabel;

        void Update()
        {
            int unread = MultiplayerManager.Initialized && MultiplayerManager.Instance.TextChatManager != null ? MultiplayerManager.Instance.TextChatManager.UnreadMessageCount : 0;
            UnreadCountLabel.text = unread > 0 ? unread.ToString() : string.Empty;
        }

        void OnClick()
        {
            TextChatWindow.ToggleVisible();
        }
    }
}
