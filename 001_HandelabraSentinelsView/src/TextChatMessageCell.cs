/*
 * A reusable table cell that shows one chat entry: the text, the sender's display name, a name
 * background tinted with the player's color, and an avatar sprite loaded from Resources. Before
 * drawing, any missing color, name or avatar is filled in from the player's room entry. Because
 * cells are reused, the avatar is reloaded only when its identifier differs from the one already
 * shown.
 */
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.Sentinels.View
{
    public class TextChatMessageCell : TableViewCell
    {
        #region Properties
        /// <summary>
        /// Returns the value set in the inspector, so each prefab defines its own reuse pool.
        /// </summary>
        public override string reuseIdentifier
        {
            get { return CellReuseIdentifier; }
        }
        #endregion

        #region Helper Methods
        public void ConfigureWithMessage(TextChatMessage message)
        {
            MessageLabel.text = message.Message;

            // This updates the message object itself, so later configurations see the filled
            // values.
            if (!message.Color.HasValue || string.IsNullOrEmpty(message.PlayerName) || string.IsNullOrEmpty(message.ImageIdentifier))
            {
                message.UpdateDisplayProperties();
            }

            // An empty name leaves the label with whatever text a reused cell last had.
            if (PlayerLabel != null && !string.IsNullOrEmpty(message.PlayerName))
            {
                PlayerLabel.text = MultiplayerManager.GetPlayerDisplayName(message.PlayerName);
            }

            if (PlayerNameBackgroundImage != null)
            {
                if (message.Color.HasValue)
                {
                    PlayerNameBackgroundImage.color = message.Color.Value;
                }
                else
                {
                    // White is used when the message has no color.
                    PlayerNameBackgroundImage.color = Color.white;
                }
            }
            
            // If the identifier is empty or the sprite fails to load, the previous sprite and
            // _loadedImageIdentifier remain.
            if (PlayerAvatarImage != null && !string.IsNullOrEmpty(message.ImageIdentifier) && message.ImageIdentifier != _loadedImageIdentifier)
            {
                //Load the image specified by the message, through the Resources API.
                string imagePath = ResourceHelper.PathForMultiplayerAvatarTexture(message.ImageIdentifier);
                Sprite image = Resources.Load<Sprite>(imagePath);
                if (image != null)
                {
                    PlayerAvatarImage.sprite = image;
				    _loadedImageIdentifier = message.ImageIdentifier;
                }
            }
        }
        #endregion
        
        #region Properties
        public Text MessageLabel;
        public Text PlayerLabel;
        public Image PlayerNameBackgroundImage;
        public Image PlayerAvatarImage;

        public string CellReuseIdentifier;
        #endregion
        
        #region Fields
        /// <summary>
        /// The identifier of the sprite currently shown, used to skip reloading it.
        /// </summary>
        private string _loadedImageIdentifier;
        #endregion
    }
}
