/*
 * Holds one chat entry and converts it to and from a Photon Hashtable for sending over the
 * network. The string constructor stamps the entry with the local player's ID, name, color, avatar
 * and the current time. The Hashtable constructor rebuilds a received entry, and ToHashtable is
 * its inverse, with color included only when set. UpdateDisplayProperties refreshes name, color
 * and avatar from the player's current room entry.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class TextChatMessage
    {
       #region Constructors
        /// <summary>
        /// Leaves every property at its default so that subclasses can fill them in.
        /// </summary>
        public TextChatMessage()
        {
        }

        public TextChatMessage(string message)
        {
            Message = message;

            PlayerName = MultiplayerManager.PlayerName;
            TimeStamp = DateTime.Now;

            PlayerID = MultiplayerManager.LocalPlayerID;
            Color = MultiplayerManager.LocalPlayer.GetColor();
            ImageIdentifier = MultiplayerManager.LocalPlayer.GetImageIdentifier();
        }

        /// <summary>
        /// The timestamp must be a long and the player ID an int, or the casts throw. Color is
        /// optional and stays null when absent.
        /// </summary>
        public TextChatMessage(Hashtable hash)
        {
            Message = hash[MessageKey] as string;
            long timeStamp = (long)hash[TimeStampKey];
            // ToBinary and FromBinary round-trip the DateTime, including its Kind.
            TimeStamp = DateTime.FromBinary(timeStamp);
            PlayerName = hash[PlayerNameKey] as string;
            PlayerID = (int)hash[PlayerIDKey];
            if (hash.ContainsKey(ColorKey))
            {
                string colorString = hash[ColorKey] as string;
                Color = HexColor.HexToRGB(colorString);
            }
            ImageIdentifier = hash[ImageIdentifierKey] as string;
        }
        #endregion
          
        #region Properties
        public string Message { get; protected set; }
        public string PlayerName { get; protected set; }
        public DateTime TimeStamp { get; protected set; }

        public int PlayerID { get; protected set; }
        public Color? Color { get; protected set; }
        public string ImageIdentifier { get; protected set; }
        
        public bool Read { get; protected set; }
        #endregion
        
        #region Helper Methods
        public virtual Hashtable ToHashtable()
        {
            Hashtable hash = new Hashtable();

            hash[MessageKey] = this.Message;
            hash[TimeStampKey] = this.TimeStamp.ToBinary();
            hash[PlayerNameKey] = this.PlayerName;
            if (Color.HasValue)
            {
                // Stored as a hex string and left out entirely when Color is null.
                hash[ColorKey] = HexColor.RGBToHex(Color.Value);
            }
            hash[PlayerIDKey] = this.PlayerID;
            hash[ImageIdentifierKey] = this.ImageIdentifier;

            return hash;
        }

        public void MarkAsRead()
        {
            Read = true;
        }

        /// <summary>
        /// When the player can no longer be found, the existing values stay unchanged.
        /// </summary>
        public void UpdateDisplayProperties()
        {
            var player = MultiplayerManager.GetPlayerById(PlayerID, true);
            if (player != null)
            {
                PlayerName = player.NickName;
                Color = player.GetColor();
                ImageIdentifier = player.GetImageIdentifier();
            }
        }
         #endregion
        
        #region Fields
        /// <summary>
        /// These keys must match between ToHashtable and the Hashtable constructor, and subclasses
        /// rely on them through base(hash).
        /// </summary>
        protected const string MessageKey = "m";
        protected const string TimeStampKey = "t";
        protected const string PlayerNameKey = "p";
        protected const string ColorKey = "c";
        protected const string PlayerIDKey = "i";
        protected const string ImageIdentifierKey = "a";
        #endregion
    }
}
