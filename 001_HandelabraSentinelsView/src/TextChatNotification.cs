/*
 * A system line, such as a join, leave or hero-control notice, attributed to a given player, whose
 * display details come from that player's room entry rather than the local player.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class TextChatNotification : TextChatMessage
    {
        #region Constructors
        public TextChatNotification(string message, int playerID)
        {
            Message = message;
            TimeStamp = DateTime.Now;
            PlayerID = playerID;
            UpdateDisplayProperties();
        }
        public TextChatNotification(Hashtable hash) : base(hash)
        {
        }
        #endregion
    }
}
