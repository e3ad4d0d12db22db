/*
 * Keeps the list of chat messages and notifications for the current room and passes each new entry
 * to listeners. The constructor hooks the multiplayer client's chat, state, join and leave events.
 * Incoming messages, the local player's successful sends and join or leave notices all land in
 * _messages and raise OnTextChatMessage. Outgoing messages go out as room-cached events, so
 * players who join later receive them. Entering the Joined state clears the list and records the
 * join time, which keeps the incoming sound quiet for messages arriving within the first second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class TextChatManager
    {
        #region Constructors
        /// <summary>
        /// Events are subscribed only here. If MultiplayerManager is not initialized or has no
        /// client at construction, this instance never receives network chat, join or leave events.
        /// </summary>
        public TextChatManager()
        {
            SubscribeToEvents();
        }
        #endregion
        
        #region Events Delegates
        /// <summary>
        /// Raised for every entry added to the list: local sends, received messages, and join or
        /// leave notices.
        /// </summary>
        public event SentinelsClient.TextChatMessageHandler OnTextChatMessage;
        #endregion
        
        #region Properties
        public IEnumerable<TextChatMessage> Messages { get { return _messages; } }
        /// <summary>
        /// Recounted on each read by scanning the whole list, so the cost grows with the chat
        /// length.
        /// </summary>
        public int UnreadMessageCount { get { return _messages.Where(m => !m.Read).Count(); } }
        #endregion
        
        #region Public Methods
        public void MarkAllRead()
        {
            foreach (TextChatMessage message in _messages)
            {
                message.MarkAsRead();
            }
        }
        /// <summary>
        /// AFK is cleared even when nothing is sent. The text is trimmed first, so "  hi " goes out
        /// as "hi". The result is null for null, empty or whitespace-only input, or when the send
        /// fails.
        /// </summary>
        public TextChatMessage SendTextChatMessage(string message)
        {
            MultiplayerManager.ClearAfk();

            // The first test guards Trim against null; the second rejects text that is all
            // whitespace.
            if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(message.Trim()))
            {
                TextChatMessage textChatMessage = new TextChatMessage(message.Trim());

                // Chat messages are raised with event code 6, while notifications use 13, so the
                // two kinds travel under separate codes.
                bool success = SendMessage(textChatMessage, 6);
                if (success)
                {
                    if (PlayerPrefsX.GetBool(GameConstants.TextChatSoundEffectsKey, GameConstants.TextChatSoundEffectsDefaultValue))
                    {
                        EffectsHelper.PlayEffect(GameConstants.TextChatOutgoingSoundID, null, true);
                    }
                }

                return (success) ? textChatMessage : null;
            }
            return null;
        }

        /// <summary>
        /// The notification is attributed to playerID, and its name, color and avatar are read from
        /// that player's room entry. The result is null when not in a room or when raising the
        /// event fails.
        /// </summary>
        public TextChatNotification SendTextChatNotification(string message, int playerID)
        {
            TextChatNotification teatChatNotification = new TextChatNotification(message, playerID);

            bool success = SendMessage(teatChatNotification, 13);

            return (success) ? teatChatNotification : null;
        }

        /// <summary>
        /// A null player falls back to the local player. The message combines that player's display
        /// name with the deck's Name for heroIdentifier.
        /// </summary>
        public TextChatNotification SendControlHeroNotification(Player player, string heroIdentifier)
        {
            if (player == null)
            {
                player = MultiplayerManager.LocalPlayer;
            }
            var deckDefinition = Engine.Model.DeckDefinitionCache.GetDeckDefinition(heroIdentifier);
            string displayName = MultiplayerManager.GetPlayerDisplayName(player.NickName);
            string message = string.Format("{0} takes control of {1}.", displayName, deckDefinition.Name);

            return SendTextChatNotification(message, player.ID);
        }

        /// <summary>
        /// Sent in the local player's name and under their ID, so it shows as that player's notice.
        /// </summary>
        public TextChatNotification SendAFKNotification()
        {
            Debug.Log("SendAFKNotification");

            string displayName = MultiplayerManager.GetPlayerDisplayName(MultiplayerManager.LocalPlayer.NickName);
            string message = string.Format("{0} is away and others can make decisions for them.", displayName);

            return SendTextChatNotification(message, MultiplayerManager.LocalPlayerID);

        }
        #endregion
        
        #region Helper Methods
        /// <summary>
        /// Nothing is sent outside a room. After OpRaiseEvent succeeds, the local copy is added
        /// through the same handler used for received messages, so it gets the same read marking
        /// and listener call.
        /// </summary>
        private bool SendMessage(TextChatMessage message, byte eventCode)
        {
            if (MultiplayerManager.IsInRoom)
            {
                // AddToRoomCache keeps the event in the room for later joiners. SequenceChannel 1
                // orders chat on its own channel. The true argument to OpRaiseEvent sends it
                // reliably.
                var raiseEventOptions = new RaiseEventOptions
                {
                    CachingOption = EventCaching.AddToRoomCache,
                    SequenceChannel = 1
                };
                if (MultiplayerManager.Instance.Client.OpRaiseEvent(eventCode, message.ToHashtable(), true, raiseEventOptions))
                {
                    HandleOnTextChatMessage(message);
                    return true;
                }
            }
            else
            {
                Debug.LogWarning("SendMessage: Not in room!");
            }
            return false;
        }

        private void SubscribeToEvents()
        {
            if (MultiplayerManager.Initialized && MultiplayerManager.Instance.Client != null)
            {
                MultiplayerManager.Instance.Client.OnTextChatMessage += HandleOnTextChatMessage;
                MultiplayerManager.Instance.Client.OnStateChangeAction += OnStateChanged;
                MultiplayerManager.Instance.Client.OnPlayerJoined += HandleOnPlayerJoined;
                MultiplayerManager.Instance.Client.OnPlayerLeft += HandleOnPlayerLeft;
            }
        }

        private void Clear()
        {
            _messages.Clear();
        }

        #endregion
        
        #region Event Handlers
        /// <summary>
        /// Only Joined is handled. Clearing here keeps messages from a previous room out of the new
        /// one, and _joinTime starts the one-second quiet window.
        /// </summary>
        private void OnStateChanged(ClientState state)
        {
            switch (state)
            {
                case ClientState.Joined:
                {
                    Clear();
                    _joinTime = Time.time;
                }
                    break;
            }
        }

        /// <summary>
        /// Messages from the local player are marked read at once, and others stay unread until
        /// MarkAllRead. The incoming sound plays only for non-notification messages arriving more
        /// than one second after joining. For example, joining at 10.0 and receiving at 10.6 stays
        /// silent, while receiving at 11.2 plays the sound.
        /// </summary>
        private void HandleOnTextChatMessage(TextChatMessage message)
        {
            _messages.Add(message);

            if (message.PlayerID == MultiplayerManager.LocalPlayerID)
            {
                message.MarkAsRead();
            }
            else if ((Time.time - _joinTime) > 1)
            {
                if (!(message is TextChatNotification))
                {
                    if (PlayerPrefsX.GetBool(GameConstants.TextChatSoundEffectsKey, GameConstants.TextChatSoundEffectsDefaultValue))
                    {
                        EffectsHelper.PlayEffect(GameConstants.TextChatIncomingSoundID, null, false);
                    }
                }
            }

            if (OnTextChatMessage != null)
            {
                OnTextChatMessage(message);
            }
        }

        /// <summary>
        /// This notice is local only and is not raised to the room. If the most recent notification
        /// for the same player has identical text, no entry is added. For example, two "X left the
        /// game." events in a row produce one line. The result is null for a duplicate or an
        /// unknown player.
        /// </summary>
        private TextChatNotification AddPlayerNotification(int playerID, string messageFormat)
        {
            TextChatNotification notification = null;

            Player player = MultiplayerManager.GetPlayerById(playerID, true);
            if (player != null)
            {
                string displayName = MultiplayerManager.GetPlayerDisplayName(player.NickName);
                string message = string.Format(messageFormat, displayName);

                TextChatMessage lastMessage = _messages.LastOrDefault(m => (m is TextChatNotification) && m.PlayerID == playerID);

                if (lastMessage == null || lastMessage.Message != message)
                {
                    notification = new TextChatNotification(message, playerID);

                    _messages.Add(notification);

                    if (playerID == MultiplayerManager.LocalPlayerID)
                    {
                        notification.MarkAsRead();
                    }

                    if (OnTextChatMessage != null)
                    {
                        OnTextChatMessage(notification);
                    }
                }
            }

            return notification;
        }

        /// <summary>
        /// The leave sound plays only when a notice was actually added and the player is not the
        /// local one.
        /// </summary>
        private void HandleOnPlayerLeft(int playerID, bool isInactive)
        {
            TextChatNotification notification = AddPlayerNotification(playerID, "{0} left the game.");

            if (notification != null && playerID != MultiplayerManager.LocalPlayerID)
            {
                if (PlayerPrefsX.GetBool(GameConstants.LeaveJoinSoundEffectsKey, GameConstants.LeaveJoinSoundEffectsDefaultValue))
                {
                    EffectsHelper.PlayEffect(GameConstants.LeftSoundID, null, false);
                }
            }
        }

        /// <summary>
        /// Unlike leaving, the join sound does not depend on whether AddPlayerNotification added
        /// anything.
        /// </summary>
        private void HandleOnPlayerJoined(int playerID)
        {
            AddPlayerNotification(playerID, "{0} joined the game.");
            if (playerID != MultiplayerManager.LocalPlayerID)
            {
                if (PlayerPrefsX.GetBool(GameConstants.LeaveJoinSoundEffectsKey, GameConstants.LeaveJoinSoundEffectsDefaultValue))
                {
                    EffectsHelper.PlayEffect(GameConstants.JoinedSoundID, null, false);
                }
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Time.time at the last Joined state, and zero until one occurs.
        /// </summary>
        private float _joinTime;
        private List<TextChatMessage> _messages = new List<TextChatMessage>();
        #endregion
    }
}
