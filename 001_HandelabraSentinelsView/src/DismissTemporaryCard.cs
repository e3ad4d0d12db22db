/*
 * Shows a tap-anywhere prompt while a ShowForDuration child exists and the game view isn't
 * temporarily hiding its decision dialog; dismissing clicks the last such child found.
 */
using System.Linq;
using Handelabra.Sentinels.View;
using UnityEngine;

public class DismissTemporaryCard : MonoBehaviour {
    public GameObject TapAnywhere;

    public void Update() {
        var toDismiss = GetComponentInChildren<ShowForDuration>();

        var shouldShowTapAnywhere = toDismiss != null && !UIGameView.Instance.IsTemporarilyHidingDecisionDialog();
            
        TapAnywhere.SetActive(shouldShowTapAnywhere);
    }

    public void DismissTheCard() {
        var toDismiss = GetComponentsInChildren<ShowForDuration>().LastOrDefault();
        if (toDismiss != null) {
            toDismiss.OnClick();
        }
    }
}
