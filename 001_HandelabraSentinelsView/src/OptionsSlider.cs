/*
 * Binds a UISlider to a stored float option. Awake loads the saved value, or DefaultValue, into
 * the slider before hooking onChange. The first change event after that is swallowed, and each
 * later one is saved to PlayerPrefs. Music and effects keys also update their audio categories,
 * and the game view is told to refresh.
 */
using UnityEngine;
using System;

namespace Handelabra.Sentinels.View
{
  [RequireComponent(typeof(UISlider))]
  public class OptionsSlider : MonoBehaviour
  {
    public string PlayerPrefsKey;
    public float DefaultValue;

    [NonSerialized]
    private UISlider Slider;

    /// <summary>
    /// Unlike the checkbox, the first event is swallowed whatever value it carries.
    /// </summary>
    [NonSerialized]
    private bool _ignoreChangeEvent = true;

    void Awake()
    {
      float value = PlayerPrefsX.GetFloat(PlayerPrefsKey, DefaultValue);

      Slider = this.GetComponent<UISlider>();
      // The value is assigned before the handler is added, and the handler then still ignores its
      // first call.
      Slider.value = value;
      EventDelegate.Add(Slider.onChange, OnSliderChange);
    }

    public void OnSliderChange()
    {
      if (_ignoreChangeEvent)
      {
        _ignoreChangeEvent = false;
      }
      else
      {
        PlayerPrefsX.SetFloat(PlayerPrefsKey, Slider.value);
        PlayerPrefsX.Save();

        if (AudioController.DoesInstanceExist())
        {
          if (PlayerPrefsKey == GameConstants.MusicVolumeKey)
          {
            AudioController.SetCategoryVolume(GameConstants.MusicCategory, Slider.value);
          }
          else if (PlayerPrefsKey == GameConstants.EffectsVolumeKey)
          {
            // The previous effects volume is read before the change so the direction of the move
            // can be compared below.
            float oldValue = AudioController.GetCategoryVolume(GameConstants.EffectsCategory);
            AudioController.SetCategoryVolume(GameConstants.EffectsCategory, Slider.value);
            NGUITools.soundVolume = Slider.value;

            // The Guise reaction plays only when Guise is the active turn taker and neither
            // reaction is already playing, so dragging the slider does not stack clips.
            if(UIGameView.Instance != null
               && UIGameView.Instance.GameController != null
               && UIGameView.Instance.GameController.ActiveTurnTaker != null
               && UIGameView.Instance.GameController.ActiveTurnTaker.Identifier == "Guise"
               && !AudioController.IsPlaying("GuiseVolumeDown")
               && !AudioController.IsPlaying("GuiseVolumeUp"))
            {
              // Lowering plays the down clip and raising plays the up clip; an unchanged value
              // plays nothing.
              if (Slider.value < oldValue)
              {
                EffectsHelper.PlayEffect("GuiseVolumeDown", "Guise", true);
              }
              else if (Slider.value > oldValue)
              {
                EffectsHelper.PlayEffect("GuiseVolumeUp", "Guise", true);
              }
            }
          }
        }

        if (UIGameView.Instance != null)
        {
          UIGameView.Instance.UpdateFromOptions();
        }
      }
    }
  }
}
