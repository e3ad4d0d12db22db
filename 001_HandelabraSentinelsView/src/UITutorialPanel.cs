/*
 * Shows tutorial popups through a coroutine that returns only once the popup is dismissed, either
 * by a tap or by a timeout. Each popup is instantiated under this panel and anchored to the panel
 * or to the preceding popup. It is then faded in and tracked in _visiblePopups, which drives the
 * duplicate check and the stacking. ContinueTapped and DecisionCompleted end the wait by zeroing
 * the timer and the tap flag. ClearPopups fades everything out, and ClearPopupsImmediate destroys
 * the popups and resets that shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
public class UITutorialPanel : MonoBehaviour
{
    public Transform PopupPrefab;
    public Transform PopupPrefabPortrait;
    public UIButton TapToContinueButton;
    public UIPanel DecisionWindow;
    private static float DefaultPopupDuration = 2.0f;

    [NonSerialized]
    List<UITutorialPopup> _visiblePopups = new List<UITutorialPopup>();
    [NonSerialized]
    bool _waitingForTap;
    [NonSerialized]
    float _popupTimeout;
    /// <summary>
    /// True only while ClearPopups fades out; ClearPopupsImmediate resets it. Popups requested in
    /// that window are dropped rather than queued.
    /// </summary>
    [NonSerialized]
    bool _clearingPopups;

    private void Start()
    {
        TapToContinueButton.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Counts down every frame even when nothing waits on it, so it goes negative between
        // popups. Each timed popup resets it before waiting.
        _popupTimeout -= Time.deltaTime;
    }

    public IEnumerator ShowTutorialPopup(TutorialPopup popup)
    {
        // A popup already on screen is not shown twice; the match is by reference to the same
        // TutorialPopup object.
        if(_visiblePopups.Any(p => p.Popup == popup))
        {
            yield break;
        }

        if(_clearingPopups)
        {
            yield break;
        }

        if(popup.ClearPrevious)
        {
            // Waits for the whole fade-out, so the new popup is laid out with no earlier popups
            // left to stack under.
            yield return StartCoroutine(ClearPopups());

        }

        // A ClearPrevious popup with null Text only clears the screen.
        if(popup.Text == null)
        {
            yield break;
        }

        Debug.Log("Showing popup: " + popup.Text);

        Transform instance = null;
        if(GameConstants.IsPortrait && PopupPrefabPortrait != null)
        {
            instance = GameObject.Instantiate(PopupPrefabPortrait);
        }
        else
        {
            instance = GameObject.Instantiate(PopupPrefab);
        }

        instance.parent = transform;

        // more NGUI jank that has to be patched up:
        NGUITools.MarkParentAsChanged(instance.gameObject);
        // Assigning a parent keeps world transforms, so local scale is reset to one after NGUI is
        // told of the new parent.
        instance.localScale = Vector3.one;

        var popupView = instance.GetComponent<UITutorialPopup>();
        popupView.Configure(popup);

        UIWidget widget = instance.GetComponent<UIWidget>();

        bool anchorOverridden = false;
        // Portrait popups span the panel width, inset 160 on the left and 25 on the right, and
        // never set anchorOverridden. When a popup is already visible, the stacking below
        // therefore replaces these left, right and top anchors, AnchorTop included.
        if(GameConstants.IsPortrait)
        {
            widget.leftAnchor.target = transform;
            widget.leftAnchor.relative = 0.0f;
            widget.leftAnchor.absolute = 160;
            widget.rightAnchor.target = transform;
            widget.rightAnchor.relative = 1f;
            widget.rightAnchor.absolute = -25;

            // Vertical location
            if(popup.AnchorTop != null)
            {
                widget.topAnchor.target = transform;
                widget.topAnchor.relative = popup.AnchorTop.Value;
            }
            else
            {
                widget.topAnchor.target = transform;
                widget.topAnchor.relative = 1f;
                // With no AnchorTop, the popup's top sits 100 units below the panel top, or 220
                // when the decision window is active.
                if (this.DecisionWindow != null && this.DecisionWindow.gameObject.activeSelf) {
					widget.topAnchor.absolute = -220;
				}
                else {//default initialization point if the decision window is not active
					widget.topAnchor.absolute = -100;
				}
            }


        }
        else
        {
            // Horizontal location

            if(popup.AnchorLeft != null)
            {
                // In landscape, each Anchor value given sets that side's relative position with a
                // fixed offset: 110 on the left, -30 at the top and 0 on the other sides. Any one
                // of them marks the popup as placed, so it is not stacked under the previous one.
                anchorOverridden = true;
                widget.leftAnchor.target = transform;
                widget.leftAnchor.relative = popup.AnchorLeft.Value;
                widget.leftAnchor.absolute = 110;
            }

            if(popup.AnchorRight != null)
            {
                anchorOverridden = true;
                widget.rightAnchor.target = transform;
                widget.rightAnchor.relative = popup.AnchorRight.Value;
                widget.rightAnchor.absolute = 0;
            }

            // Vertical location

            if(popup.AnchorTop != null)
            {
                anchorOverridden = true;
                widget.topAnchor.target = transform;
                widget.topAnchor.relative = popup.AnchorTop.Value;

                widget.topAnchor.absolute = -30;
            }

            if(popup.AnchorBottom != null)
            {
                anchorOverridden = true;
                widget.bottomAnchor.target = transform;
                widget.bottomAnchor.relative = popup.AnchorBottom.Value;

                widget.bottomAnchor.absolute = 0;
            }
        }

        // Stacking puts the new popup 60 units below the previous popup's background sprite and
        // matches its left and right edges. For example, a third popup hangs under the second,
        // which hangs under the first.
        if(!anchorOverridden && _visiblePopups.Count > 0)
        {
            UITutorialPopup previousPopup = _visiblePopups.Last();

            widget.topAnchor.target = previousPopup.BackgroundSprite.transform;
            widget.topAnchor.relative = 0.0f;
            widget.topAnchor.absolute = -60;
            widget.leftAnchor.target = previousPopup.transform;
            widget.leftAnchor.relative = 0.0f;
            widget.leftAnchor.absolute = 0;
            widget.rightAnchor.target = previousPopup.transform;
            widget.rightAnchor.relative = 1.0f;
            widget.rightAnchor.absolute = 0;
        }

        widget.ResetAndUpdateAnchors();

        // Added only after layout, so Last() above still referred to the popup before this one.
        _visiblePopups.Add(popupView);

        EffectsHelper.PlayEffect(GameConstants.TutorialPopupSoundID);

        widget.alpha = 0.0f;
        HOTween.To(widget, GameConstants.TutorialPopupAppearDuration, new TweenParms().Prop("alpha", 1.0f).Ease(EaseType.EaseInOutCubic));

        if(popup.TapToContinue)
        {
            _waitingForTap = true;
            TapToContinueButton.gameObject.SetActive(true);

            // Yields every frame until ContinueTapped, DecisionCompleted or a clear resets
            // _waitingForTap. The button is hidden only once the wait ends.
            while(_waitingForTap)
            {
                DebugLogger.LogInfrequent("Waiting for tap to continue on popup: " + popup.Text);
                yield return null;
            }
            // get rid of "tap to continue button"
            TapToContinueButton.gameObject.SetActive(false);
        }
        else
        {
            // The timeout includes the fade-in time, so the popup stays fully visible for
            // DefaultPopupDuration. With an appear duration of 0.5, the coroutine returns after
            // about 2.5 seconds. ContinueTapped, DecisionCompleted or a clear zero it early.
            _popupTimeout = DefaultPopupDuration + GameConstants.TutorialPopupAppearDuration;

            while(_popupTimeout > 0.0f)
            {
                DebugLogger.LogInfrequent("Waiting for popup to timeout: " + popup.Text);
                yield return null;
            }
        }
    }

    public void ClearPopupsImmediate()
    {
        // Detaches each popup before Destroy so it leaves the hierarchy at once, since Destroy
        // only takes effect at the end of the frame.
        while(_visiblePopups.Count > 0)
        {
            UITutorialPopup popup = _visiblePopups.First();
            _visiblePopups.Remove(popup);
            popup.transform.parent = null;
            Destroy(popup.gameObject);
        }

        // Resetting the wait state lets any ShowTutorialPopup still looping exit on its next
        // frame.
        _waitingForTap = false;
        _popupTimeout = 0.0f;
        _clearingPopups = false;
    }

    public IEnumerator ClearPopups()
    {
        // With nothing visible it returns at once and never sets _clearingPopups.
        if(_visiblePopups.Count > 0)
        {
            _clearingPopups = true;

            foreach(UITutorialPopup popup in _visiblePopups)
            {
                HOTween.To(popup.GetComponent<UIWidget>(), GameConstants.TutorialPopupDisappearDuration, new TweenParms().Prop("alpha", 0.0f).Ease(EaseType.EaseInOutCubic));
            }

            // Waits for the fade before destroying; ClearPopupsImmediate then also clears
            // _clearingPopups.
            yield return new WaitForSeconds(GameConstants.TutorialPopupDisappearDuration);

            ClearPopupsImmediate();
        }
    }

    public void ContinueTapped()
    {
        _popupTimeout = 0.0f;
        _waitingForTap = false;
    }

    /// <summary>
    /// A completed decision ends the current popup's wait the same way a tap does.
    /// </summary>
    public void DecisionCompleted(UIDecisionPresentation presentation)
    {
        _popupTimeout = 0.0f;
        _waitingForTap = false;
    }

    public void StopTutorial()
    {
        Debug.Log ("TutorialPanel.StopTutorial");

        ClearPopupsImmediate();
        gameObject.SetActive(false);
    }
}
}
