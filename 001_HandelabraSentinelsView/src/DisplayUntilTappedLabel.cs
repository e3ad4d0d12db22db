/*
 * Shows DisplayLabel only while the UISlider on the same object sits at exactly 1, checking every
 * frame and hiding it at any other value.
 */
using UnityEngine;
using System;

namespace Handelabra.Sentinels.View
{
  public class DisplayUntilTappedLabel : MonoBehaviour {

    public UILabel DisplayLabel;

    [NonSerialized]
    private UISlider _uiSlider = null;

    void Start() {
      _uiSlider = this.gameObject.GetComponent<UISlider> ();
    }

    void Update() {
      if (_uiSlider.value == 1f) {
        DisplayLabel.gameObject.SetActive (true);
      } else {
        DisplayLabel.gameObject.SetActive (false);
      }
    }
  }
}
