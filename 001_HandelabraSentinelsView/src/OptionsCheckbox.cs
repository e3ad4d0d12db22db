/*
 * Keeps a UIToggle in sync with a stored boolean option. In a multiplayer room with a room
 * property key it reads the room's value instead of PlayerPrefs. On enable it loads the value into
 * the toggle. Each later change is saved to PlayerPrefs, pushed to the room when the master may
 * change it, logged, and passed on to the game view.
 */
using UnityEngine;
using System;

namespace Handelabra.Sentinels.View
{
  [RequireComponent(typeof(UIToggle))]
  public class OptionsCheckbox : MonoBehaviour
  {
    public string PlayerPrefsKey;
    public bool DefaultValue;
    public string MultiplayerRoomPropertyKey;
    public bool CanMasterChangeValue;

    [NonSerialized]
    private UIToggle Toggle;

    /// <summary>
    /// Set when OnEnable assigns the loaded value, so the onChange it raises (at once, or from
    /// the toggle's Start) is swallowed instead of being saved and logged as a user change.
    /// </summary>
    [NonSerialized]
    private bool _ignoreChangeEvent = true;

    [NonSerialized]
    private bool _loadedValue;

    void OnEnable()
    {
        // UIButton is not a required component, yet UpdateMultiplayerAccessibility looks one up on
        // this object.
        Toggle = this.GetComponent<UIToggle> ();

        EventDelegate.Add (Toggle.onChange, OnCheckboxChange);

        bool val;
        // Outside a room, or with no room key, the local PlayerPrefs value wins, falling back to
        // DefaultValue.
        if (string.IsNullOrEmpty(MultiplayerRoomPropertyKey) || !MultiplayerManager.IsInRoom)
        {
            val = PlayerPrefsX.GetBool(PlayerPrefsKey, DefaultValue);
        }
        else
        {
            val = MultiplayerManager.GetRoomProperty<bool>(MultiplayerRoomPropertyKey);
            UpdateMultiplayerAccessibility();
        }

        // The flag and the loaded value are set before the assignment so the onChange it raises
        // can be recognised and swallowed.
        _loadedValue = val;
        _ignoreChangeEvent = true;
        Toggle.value = val;
    }

    public void UpdateMultiplayerAccessibility ()
    {
        if (MultiplayerManager.IsInRoom) {
            // In a room only the master may edit, only if CanMasterChangeValue is set, and only
            // before marking ready. Outside a room the button state is left untouched.
            if (MultiplayerManager.IsRoomMaster && CanMasterChangeValue && !MultiplayerManager.IsLocalPlayerReady) {
                this.GetComponent<UIButton> ().isEnabled = true;
            } else {
                this.GetComponent<UIButton> ().isEnabled = false;
            }
        }
    }

    public void OnCheckboxChange()
    {
      // Only an event matching the loaded value is swallowed. For example, with true loaded, a
      // first event carrying true is ignored and the flag is cleared; a later uncheck carrying
      // false is saved.
      if (_ignoreChangeEvent && Toggle.value == _loadedValue)
        {
          _ignoreChangeEvent = false;
        }
        else
        {
          _ignoreChangeEvent = false;
          PlayerPrefsX.SetBool (PlayerPrefsKey, Toggle.value);
          PlayerPrefsX.Save ();

          // The room property is written only by the master; other players still save the value
          // locally above.
          if (MultiplayerManager.IsRoomMaster && CanMasterChangeValue && !string.IsNullOrEmpty(MultiplayerRoomPropertyKey))
          {
            MultiplayerManager.SetRoomProperty(MultiplayerRoomPropertyKey, Toggle.value);
          }

          Analytics.LogOptionsCheckboxChanged(PlayerPrefsKey, Toggle.value);

          if (UIGameView.Instance != null)
          {
            UIGameView.Instance.UpdateFromOptions();
          }
        }
    }
  }
}
