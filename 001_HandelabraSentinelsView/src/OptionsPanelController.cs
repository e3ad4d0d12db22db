/*
 * Drives the options panel. It steps through saved screen resolutions, mirrors the full-screen
 * state, cycles the keyboard hint policy and forwards the foil default toggle. The resolution
 * shown and stepped from is the one saved in PlayerPrefs when both keys exist, otherwise the live
 * screen size. The resolution buttons only save a new width and height; this class does not apply
 * it to the screen.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
  public class OptionsPanelController : MonoBehaviour
  {
    // General
    public UILabel ResolutionLabel;
    public UIToggle FullScreenToggle;
    public OptionsCheckbox PageFlipsCheckbox;
    public OptionsCheckbox NewGameCutsceneCheckbox;
    public UISlider AnimationSlider;
    public UISlider CardDisplayTimeSlider;
    public UIButton ResolutionLeftButton;
    public UIButton ResolutionRightButton;

    // Gameplay
    public OptionsCheckbox FullScreenCheckbox;
    public OptionsCheckbox AutoDrawCardCheckbox;
    public UILabel KeyboardHintsLabel;
    public UIToggle FoilDefaultToggle;

    public UIButton AudioTabButton;
    public UIButton DisplayTabButton;
    public UIButton GameplayTabButton;

    #region Mono

    void Start()
    {
      // The foil default toggle stays visible if either product has been purchased.
      if (!DLCHelper.IsProductPurchased("DigitalFoilHero") && !DLCHelper.IsProductPurchased("DigitalFoilVillain"))
      {
        FoilDefaultToggle.gameObject.SetActive(false);
      }
    }

    void Update()
    {
      // Refreshed every frame so the label follows the saved resolution right after a button press
      // and the toggle follows Screen.fullScreen.
      var currentResolution = GetCurrentResolution();
      ResolutionLabel.text = currentResolution.width + "*" + currentResolution.height;

      FullScreenToggle.value = Screen.fullScreen;
    }

    void OnEnable()
    {
      UpdateKeyboardHintsLabel();
    }

    #endregion

    /// <summary>
    /// Keeps Screen.resolutions order and drops any entry narrower than 1024 pixels.
    /// </summary>
    private IEnumerable<Resolution> AvailableResolutions()
    {
      List<Resolution> availableResolutions = new List<Resolution>();
      foreach (Resolution res in Screen.resolutions)
      {
        if (res.width >= 1024)
        {
          // some versions of Unity provided an invalid resolution that had terrible aspect
          // ratio and a lower resolution than what we've specified
          availableResolutions.Add(res);
        }
      }
      return availableResolutions;
    }

    /// <summary>
    /// Matches on width and height only, so the first entry of that size is found whatever its
    /// refresh rate. Returns null when the current size is not in the list.
    /// </summary>
    private int? IndexOfCurrentResolution(IEnumerable<Resolution> availableResolutions)
    {
      int? result = null;

      // See if there is a match in the resolution
      Resolution curRes = GetCurrentResolution();
      for (int i = 0; i < availableResolutions.Count(); i++)
      {
        var res = availableResolutions.ElementAt(i);
        if (res.width == curRes.width && res.height == curRes.height)
        {
          result = i;
          break;
        }
      }
      return result;
    }

    private void SaveResolution(Resolution res)
    {
      Debug.Log("Saving resolution " + res.width + " x " + res.height);
      PlayerPrefsX.SetInt(GameConstants.ScreenResolutionWidthKey, res.width);
      PlayerPrefsX.SetInt(GameConstants.ScreenResolutionHeightKey, res.height);
      PlayerPrefsX.Save();
    }

    public static Resolution GetCurrentResolution()
    {
      Resolution res = new Resolution();

      // Both keys must exist; with only one saved, the live screen size is used.
      if (PlayerPrefsX.HasKey(GameConstants.ScreenResolutionWidthKey) &&
        PlayerPrefsX.HasKey(GameConstants.ScreenResolutionHeightKey))
      {
        res.width = PlayerPrefsX.GetInt(GameConstants.ScreenResolutionWidthKey);
        res.height = PlayerPrefsX.GetInt(GameConstants.ScreenResolutionHeightKey);
      }
      else
      {
        res.width = Screen.width;
        res.height = Screen.height;
      }

      return res;
    }

    /// <summary>
    /// Steps back one entry and wraps from index 0 to the last. When the current size is not
    /// listed, it picks the first entry.
    /// </summary>
    public void PreviousResolutionClicked()
    {
      var res = AvailableResolutions();
      int? index = IndexOfCurrentResolution(res);
      Resolution nextRes;
      if (index.HasValue)
      {
        int indexVal = index.Value - 1;
        if (indexVal < 0)
        {
          indexVal = res.Count() - 1;
        }
        nextRes = res.ElementAt(indexVal);
      }
      else
      {
        nextRes = res.First();
      }
      SaveResolution(nextRes);
    }

    /// <summary>
    /// Steps forward past every entry of the same size and wraps to 0. For example, in [1024x768,
    /// 1280x720@60, 1280x720@75, 1920x1080] at 1280x720, the index starts at 1, skips 2 and lands
    /// on 1920x1080. When the current size is not listed, it picks the last entry.
    /// </summary>
    public void NextResolutionClicked()
    {
      var res = AvailableResolutions();
      int? index = IndexOfCurrentResolution(res);
      Resolution nextRes;
      if (index.HasValue)
      {
        int indexVal = index.Value + 1;
        Resolution curRes = res.ElementAt(index.Value);
        while (indexVal < res.Count() && res.ElementAt(indexVal).width == curRes.width && res.ElementAt(indexVal).height == curRes.height)
        {
          indexVal++;
        }
        if (indexVal >= res.Count())
        {
          indexVal = 0;
        }
        nextRes = res.ElementAt(indexVal);
      }
      else
      {
        nextRes = res.Last();
      }
      SaveResolution(nextRes);
    }

    public void FullScreenToggled()
    {
      Screen.fullScreen = FullScreenToggle.value;
    }

    private void UpdateKeyboardHintsLabel()
    {
      var keyboardHints = GameConstants.GetKeyboardHintPolicy();
      KeyboardHintsLabel.text = keyboardHints.ToString();
    }

    /// <summary>
    /// Cycles None, Some, All, then back to None. Any other value is saved unchanged.
    /// </summary>
    public void KeyboardHintsClicked()
    {
      var keyboardHints = GameConstants.GetKeyboardHintPolicy();
      switch (keyboardHints)
      {
        case KeyboardHintPolicy.None:
          keyboardHints = KeyboardHintPolicy.Some;
          break;
        case KeyboardHintPolicy.Some:
          keyboardHints = KeyboardHintPolicy.All;
          break;
        case KeyboardHintPolicy.All:
          keyboardHints = KeyboardHintPolicy.None;
          break;
      }
      GameConstants.SetKeyboardHintPolicy(keyboardHints);
      PlayerPrefsX.Save();

      // The keyboard controller may not exist in this scene, so it is only refreshed when present.
      if (KeyboardController.Instance != null)
      {
        KeyboardController.Instance.UpdateKeyboardHints();
      }

      UpdateKeyboardHintsLabel();
    }

    public void FoilDefaultsToggled()
    {
      FoilHelper.ChangeDefaults(FoilDefaultToggle.value);
    }
  }
}
