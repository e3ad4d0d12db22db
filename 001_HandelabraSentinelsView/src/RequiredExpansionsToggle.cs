/*
 * Shows and changes whether one expansion is required to join a game. A click, routed through
 * ToggleClicked, can switch it off freely but on only when every player in the room has the
 * expansion listed; otherwise it shows a message naming the expansion. Each change updates the
 * sprite and logs analytics, and click changes also fire onToggle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class RequiredExpansionsToggle : MonoBehaviour
    {
        public string expansionIdentifier;
        public UISprite sprite;
        public UILabel specialMessage;
        public string offSuffix = "Off";
        public List<EventDelegate> onToggle = new List<EventDelegate>();

        /// <summary>
        /// Starts as required, so a new toggle counts its expansion as needed until switched off.
        /// </summary>
        [System.NonSerialized]
        bool _toggled = true;

        /// <summary>
        /// Swallows the first ToggleClicked call, which is expected to be an automatic one rather
        /// than a user click.
        /// </summary>
        bool _ignoreInitial = true;

        public bool IsRequired
        {
            get
            {
                return _toggled;
            }
        }

        public void ToggleClicked()
        {
            if (_ignoreInitial)
            {
                _ignoreInitial = false;
                return;
            }

            if (MultiplayerManager.IsFixedScenario)
                return; // No changing expansions for fixed scenarios

            // Only a room master who is not yet ready, or a player outside any room, may change
            // the setting.
            if ((MultiplayerManager.IsRoomMaster && !MultiplayerManager.IsLocalPlayerReady) || !MultiplayerManager.IsInRoom)
            {
                var toggled = false;
                if (_toggled == true) // case where toggled off
                {
                    ToggleOff();
                    toggled = true;
                }
                else if (CanBeToggledOn() == true) // Case where toggled on
                {
                    ToggleOn();
                    toggled = true;
                    if (specialMessage != null)
                        specialMessage.text = "the highlighted expansion packs are required to join this game.";
                }
                else if (specialMessage != null) // Case where was not toggled on
                {
                    var expansionName = expansionIdentifier;
                    if (DLCHelper.ProductDataModel != null)
                    {
                        var expansion = DLCHelper.ProductDataModel.AllExpansions.Where(e => e.Identifier == expansionIdentifier).FirstOrDefault();
                        if (expansion != null)
                            expansionName = expansion.Title;
                    }
                    
                    specialMessage.text = "not all players in the game own " + expansionName + ".";
                }

                // Listeners fire only when the state actually changed, not when turning on was
                // refused.
                if (toggled && EventDelegate.IsValid(onToggle))
                    EventDelegate.Execute(onToggle);
            }
        }

        /// <summary>
        /// Outside a room this is always true; inside, each player's "e" property must contain the
        /// identifier.
        /// </summary>
        public bool CanBeToggledOn()
        {
            if (MultiplayerManager.IsInRoom)
            {
                var playerList = MultiplayerManager.PlayersInCurrentRoom.Values;
                foreach (var player in playerList)
                {
                    var expansions = MultiplayerManager.GetPlayerCommaSeparatedProperty("e", player);
                    if (!expansions.Contains(this.expansionIdentifier))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the state directly without permission checks and without firing onToggle, though
        /// analytics are still logged.
        /// </summary>
        public void SetToggled(bool toggled)
        {
            if (toggled)
            {
                ToggleOn();
            }
            else
            {
                ToggleOff();
            }
        }

        void ToggleOn()
        {
            if (sprite != null)
                sprite.spriteName = expansionIdentifier;
            _toggled = true;
            Analytics.LogRequiredExpansionToggled(expansionIdentifier, _toggled);
        }

        /// <summary>
        /// The off state uses the sprite named by the identifier plus offSuffix, e.g. the
        /// identifier followed by "Off" by default.
        /// </summary>
        void ToggleOff()
        {
            if (sprite != null)
                sprite.spriteName = expansionIdentifier + offSuffix;
            _toggled = false;
            Analytics.LogRequiredExpansionToggled(expansionIdentifier, _toggled);
        }
    }
}
