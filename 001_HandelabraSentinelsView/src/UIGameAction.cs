/*
 * A base component for the view-side handling of engine game actions, plus shared animations that
 * subclasses call from their stage coroutines. Each stage method is an iterator that yields once
 * by default and is paired with an Implements flag that defaults to false, so a subclass overrides
 * both for each stage it handles. PerformDrawCardAnimation raises a large card from below the
 * screen, turns it face up, holds it and fades it out. PerformFlipAnimation turns card views and
 * character cutouts edge-on, swaps their content while they are edge-on, and turns them back. Both
 * yield on HOTween tweens and frame waits, and they run nested steps through StartCoroutine.
 */
namespace Handelabra.Sentinels.View
{
    using Holoville.HOTween;
    using Handelabra.Sentinels.Engine.Controller;
    using Handelabra.Sentinels.Engine.Model;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// This class encapsulates view-specific handling of a game action. UI Game Actions
    /// have four levels of interpretation:
    /// 1. this.WillPerformAction - before the action has been performed
    /// 2. this.DidPerformAction - after the action has been performed, but before its results have been applied
    /// 3. this.WillApplyActionChanges - after the action has been performed, but before its results have been applied
    /// 4. this.DidApplyActionChanges - after the coroutine for applying the action changes has been performed
    /// </summary>
    public class UIGameAction : MonoBehaviour
    {
        /// <summary>
        /// Sound effect to play. Optional.
        /// </summary>
        public string SoundEffectID;

        /// <summary>
        /// Action being handled.
        /// </summary>
        [NonSerialized]
        public GameAction gameAction;

        #region Properties

        /// <summary>
        /// Returns whether WillPerformAction needs to be called; default is false.
        /// </summary>
        public virtual bool ImplementsWillPerformAction
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether DidPerformAction needs to be called; default is false.
        /// </summary>
        public virtual bool ImplementsDidPerformAction
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether WillApplyActionChanges needs to be called; default is false.
        /// </summary>
        public virtual bool ImplementsWillApplyActionChanges
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether DidApplyActionChanges needs to be called; default is false.
        /// </summary>
        public virtual bool ImplementsDidApplyActionChanges
        {
            get { return false; }
        }

        #endregion Properties

        /// <summary>
        /// The default stage body yields a single null, which is one frame when run as a coroutine.
        /// The matching Implements flag tells the caller whether to run the stage at all.
        /// </summary>
        public virtual IEnumerator WillPerformAction()
        {
            yield return null;
        }

        public virtual IEnumerator DidPerformAction()
        {
            yield return null;
        }

        public virtual IEnumerator WillApplyActionChanges()
        {
            yield return null;
        }

        public virtual IEnumerator DidApplyActionChanges()
        {
            yield return null;
        }

        /// <summary>
        /// Plays nothing when no sound ID is set, or while the game view is fast-forwarding
        /// programmatically, so actions that are skipped through stay silent.
        /// </summary>
        public void PlaySoundEffect()
        {
            if(!string.IsNullOrEmpty(SoundEffectID) && UIGameView.Instance.IsFastForwardingProgrammatically == false)
            {
                EffectsHelper.PlayEffect(this.SoundEffectID);
            }
        }

        /// <summary>
        /// Shows cardToShow as a temporary full card. It rises from below the screen and turns face
        /// up unless it is a closed-hand view. It then waits while a foreground element is present
        /// for this action, fades out and is destroyed.
        /// </summary>
        protected IEnumerator PerformDrawCardAnimation(Card cardToShow)
        {
            this.PlaySoundEffect();

            GameObject fullCardParent = UIGameView.Instance.TemporaryFullCardPanel.gameObject;

            // The view is created under the temporary full card panel and added at the top of that
            // panel's depth-managed container, so it draws above the other items there.
            GameObject fullCardObject = UICardViewFactory.CreateCard(cardToShow, UICardViewFactory.CardType.FullCard, fullCardParent, true, true, true, false, true, null, null, true, true, false, true, null, null);
            UIDepthManagedDragDropContainer container = fullCardParent.GetComponent<UIDepthManagedDragDropContainer>();
            container.AddDepthManagedItemToTop(fullCardObject);

            UICardView bigCard = fullCardObject.GetComponent<UICardView>();
            bigCard.ShowFrontSide(false);
            // A closed-hand view never turns over, so only its back is seen. That back is mirrored
            // horizontally to offset the 180-degree Y rotation set below.
            if (MultiplayerManager.IsClosedHandView(bigCard.Card, null))
            {
                bigCard.FullCardDeckBackTexture.flip = UIBasicSprite.Flip.Horizontally;
            }
            // Scale is set before measuring, because actualHeight below multiplies the widget
            // height by this scale.
            PositionCardView(bigCard);

            float adjustment = UIRoot.GetPixelSizeAdjustment(bigCard.resizeWidget.gameObject);
            float actualHeight = bigCard.resizeWidget.height * bigCard.transform.localScale.y;
            float screenHeight = Screen.height * adjustment;

            Vector3 targetLocation = bigCard.transform.localPosition;
            Vector3 startLocation = bigCard.transform.localPosition;

            // Anchors update only on enable, so the position and scale set by hand here are not
            // reapplied every frame.
            bigCard.resizeWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;

            float bottomEdge = -screenHeight / 2f;
            // Places the card's centre half its height plus 1% of the screen below the bottom
            // edge, fully off-screen. For example, a screenHeight of 1000 and an actualHeight of
            // 400 give -500 - 10 - 200 = -710. The target keeps the original x and y but shares
            // the z of -100.
            startLocation.y = bottomEdge - (screenHeight * 0.01f) - (actualHeight / 2f);
            startLocation.z = -100f;
            targetLocation.z = startLocation.z;
            bigCard.transform.localPosition = startLocation;
            bigCard.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);

            // The rise starts now and runs alongside the turn below. Its handle is kept only so
            // the closed-hand branch can wait on it.
            Tweener tweener = HOTween.To(bigCard.transform, GameConstants.CardDrawFullCardAppearDuration, new TweenParms().Prop("localPosition", targetLocation).Ease(EaseType.EaseOutCubic));

            if (!MultiplayerManager.IsClosedHandView(bigCard.Card, null))
            {
                // The turn starts after a third of the appear duration, and each half takes 0.8 of
                // it. So with a duration of 1, the card is edge-on at about 1.13 and face up at
                // about 1.93, after the rise has ended.
                float rotateDelay = GameConstants.CardDrawFullCardAppearDuration * 0.33f;
                float rotateHalfDuration = GameConstants.CardDrawFullCardAppearDuration * 0.8f;

                yield return this.StartCoroutine(HOTween.To(bigCard.transform, rotateHalfDuration, new TweenParms().Prop("localRotation", Quaternion.AngleAxis(90, Vector3.up)).Ease(EaseType.EaseInCubic).Delay(rotateDelay)).WaitForCompletion());

                yield return new WaitForEndOfFrame();

                // The front is swapped in while the card is edge-on at 90 degrees, between two
                // end-of-frame yields.
                bigCard.ShowFrontSide(true);

                yield return new WaitForEndOfFrame();

                yield return this.StartCoroutine(HOTween.To(bigCard.transform, rotateHalfDuration, new TweenParms().Prop("localRotation", Quaternion.AngleAxis(0, Vector3.up)).Ease(EaseType.EaseOutCubic)).WaitForCompletion());

                ShowForDuration showForDuration = bigCard.resizeWidget.GetComponent<ShowForDuration>();

                // The resize widget must carry a ShowForDuration component. The card then holds
                // for CardDrawFullCardShowDuration.
                yield return this.StartCoroutine(showForDuration.Show(GameConstants.CardDrawFullCardShowDuration));
            }
            else
            {
                yield return this.StartCoroutine(tweener.WaitForCompletion());
            }

            // Checks every frame while the game view reports a foreground element for this action,
            // so the fade waits until it clears.
            while(UIGameView.Instance.IsForegroundElementPresent(this))
            {
                yield return null;
            }

            // The whole widget fades to zero alpha before the view is destroyed.
            yield return this.StartCoroutine(HOTween.To(bigCard.resizeWidget, GameConstants.CardDrawFullCardDisappearDuration, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());

            UICardViewFactory.DestroyCardView(bigCard);

            yield break;
        }

        /// <summary>
        /// The single-card form wraps the card in a one-element array and waits for the list form.
        /// </summary>
        protected IEnumerator PerformFlipAnimation(Card card, TurnTaker turnTaker, bool? toFaceDown = null)
        {
            yield return this.StartCoroutine(PerformFlipAnimation(new Card[] { card }, turnTaker, toFaceDown));
        }

        protected IEnumerator PerformFlipAnimation(IEnumerable<Card> cards, TurnTaker turnTaker, bool? toFaceDown = null)
        {
            // Views are looked up per card. Entries may be null, and they stay in the list so that
            // indices match the later loop that replaces views by index.
            List<UICardView> cardViews = cards.Select(delegate (Card c)
            {
                return UIGameView.Instance.FindCardViewForCard(c);
            }).ToList();

            UICharacterPanel panel = null;
            List<UICharacterCutout> cutouts = new List<UICharacterCutout>();
            // Cutouts are gathered only when turnTaker has a character panel. Each distinct cutout
            // preloads its new sprites, one after another, before any motion starts.
            if ((turnTaker != null) && (UIGameView.Instance.characterPanels.ContainsKey(turnTaker.Identifier)))
            {
                panel = UIGameView.Instance.characterPanels[turnTaker.Identifier];
                foreach (Card card in cards)
                {
                    UICharacterCutout cardCutout = panel.GetCutoutForCard(card);

                    if ((cardCutout != null) && (cutouts.Contains(cardCutout) == false))
                    {
                        yield return this.StartCoroutine(cardCutout.PreloadCutouts());
                        cutouts.Add(cardCutout);
                    }
                }
            }

            // One list of transforms drives both tween passes, so views and cutouts turn together.
            List<Transform> transforms = new List<Transform>();
            foreach (UICardView view in cardViews)
            {
                if (view != null)
                {
                    transforms.Add(view.transform);
                }
            }

            Dictionary<UICharacterCutout, float> cutoutFlipXOffsets = new Dictionary<UICharacterCutout, float>();

            foreach (UICharacterCutout cutout in cutouts)
            {
                if (cutout != null)
                {
                    transforms.Add(cutout.transform);
                    // Each cutout keeps its own offset.
                    cutoutFlipXOffsets[cutout] = cutout.GetFlipXOffset();
                }
            }

            // Each half of the turn takes half of FlipDuration.
            float rotateHalfDuration = GameConstants.FlipDuration * 0.5f;

            float zAdjustment = 100f;

            // First half: every transform moves 100 back along z for the whole flip and turns to
            // 90 degrees, which is edge-on. Cutouts also slide right by their flip offset,
            // relative to where they are.
            foreach (Transform transform in transforms)
            {
                transform.localPosition += Vector3.back * zAdjustment;

                TweenParms parms = new TweenParms().Prop("localRotation", Quaternion.AngleAxis(90, Vector3.up));
                // A transform counts as a cutout when it matches one in cutouts, and only those
                // get the sliding offset.
                UICharacterCutout characterCutout = cutouts.Where(c => c.transform == transform).FirstOrDefault();
                if (characterCutout != null)
                {
                    parms.Prop("localPosition", Vector3.right * cutoutFlipXOffsets[characterCutout], true);
                }

                parms.Ease(EaseType.EaseInCubic);

                HOTween.To(transform, rotateHalfDuration, parms);
            }

            // Waits out the first half by time rather than on the tweens, plus one frame, before
            // the content is changed.
            yield return new WaitForSeconds(rotateHalfDuration);

            yield return new WaitForEndOfFrame();

            HashSet<UICardLocation> locationsToRefresh = new HashSet<UICardLocation>();

            for (int c = 0; c < cardViews.Count(); c++)
            {
                UICardView view = cardViews[c];
                if (view != null)
                {
                    Debug.Log("Flipping card view: " + view.name, view);
                    // A small card is rebuilt when its prefab kind differs from what
                    // ShouldUseSmallCardFlippedPrefab gives for the new face. The replacement
                    // takes the old parent, location, position and rotation, so it keeps the z
                    // shift and the edge-on angle. It takes the old view's place in transforms and
                    // cardViews before the old view is destroyed, and its location is queued for a
                    // layout refresh.
                    if ((view.CardType == UICardViewFactory.CardType.SmallCard) && (view.IsSmallCardFlippedPrefab != UICardViewFactory.ShouldUseSmallCardFlippedPrefab(view.Card, toFaceDown)))
                    {
                        Debug.Log("Destroying and re-creating card view to use the small card flipped prefab instead");
                        locationsToRefresh.Add(view.Location);
                        Transform parentTransform = view.transform.parent;
                        Vector3 oldPosition = view.transform.localPosition;
                        Quaternion oldRotation = view.transform.localRotation;
                        transforms.Remove(view.transform);
                        UICardView replacementView = UICardViewFactory.CreateCard(view.Card, view.CardType, parentTransform.gameObject, true, true, true, false, true, null, view.Location, false, true, false, true, null, null).GetComponent<UICardView>();
                        replacementView.transform.localPosition = oldPosition;
                        replacementView.transform.localRotation = oldRotation;
                        transforms.Add(replacementView.transform);
                        cardViews[c] = replacementView;
                        UICardViewFactory.DestroyCardView(view);
                    }
                    else
                    {
                        // Otherwise the same view is refreshed in place: HP without animation,
                        // then the image, then the icons if there is an icon area, then the
                        // keywords.
                        Debug.Log("Updating image on card view");
                        view.UpdateHPView(false);
                        // The atlas is only swapped when it does not match the foil setting.
                        UICardViewFactory.UpdateImageForCardView(view, false, null, true);
                        if (view.CardIconArea != null)
                        {
                            view.CardIconArea.UpdateIcons(view.Card);
                        }
                        UICardViewFactory.UpdateKeywordsForCardView(view);
                    }
                }
            }

            foreach (UICharacterCutout cutout in cutouts)
            {
                if (cutout != null)
                {
                    // Applies the preloaded sprites, then moves the cutout back by its old offset
                    // and forward by the offset read after the change. For example, an old offset
                    // of 20 and a new one of 30 give a net shift of +10, and the second half then
                    // slides the cutout 30 left to its resting place.
                    cutout.ApplyPreloadedCutouts();

                    cutout.transform.localPosition += Vector3.left * cutoutFlipXOffsets[cutout];
                    cutoutFlipXOffsets[cutout] = cutout.GetFlipXOffset();
                    cutout.transform.localPosition += Vector3.right * cutoutFlipXOffsets[cutout];
                }
            }

            if (panel != null)
            {
                // Depths are recomputed once, after every cutout has its new sprites.
                panel.UpdateCutoutDepths();
            }

            yield return new WaitForEndOfFrame();
            // A frame plus a 0.1 second pause while edge-on, before the second half starts.
            yield return new WaitForSeconds(0.1f);

            foreach (Transform transform in transforms)
            {
                // Second half: each transform jumps to 270 degrees, the same edge-on pose seen
                // from the other side, and turns on to 0. This keeps the motion going in one
                // direction instead of reversing. Cutouts slide left by their new offset.
                transform.localRotation = Quaternion.AngleAxis(270, Vector3.up);

                TweenParms parms = new TweenParms().Prop("localRotation", Quaternion.identity);
                UICharacterCutout characterCutout = cutouts.Where(c => c.transform == transform).FirstOrDefault();
                if (characterCutout != null)
                {
                    parms.Prop("localPosition", Vector3.left * cutoutFlipXOffsets[characterCutout], true);
                }

                parms.Ease(EaseType.EaseOutCubic);

                HOTween.To(transform, rotateHalfDuration, parms);
            }

            yield return new WaitForSeconds(rotateHalfDuration);

            // Undoes the z shift from the first half, including on replacement views, which copied
            // the shifted position.
            foreach (Transform transform in transforms)
            {
                transform.localPosition += Vector3.forward * zAdjustment;
            }

            // The locations of rebuilt views refresh their layouts one at a time, after all motion
            // has ended.
            foreach (UICardLocation location in locationsToRefresh)
            {
                if (location != null)
                {
                    yield return this.StartCoroutine(location.RefreshLayout());
                }
            }

            foreach (UICharacterCutout cutout in cutouts)
            {
                if (cutout != null)
                {
                    // Cutouts whose active config entry asks for it fade out. The fade is started
                    // but not waited on.
                    CutoutConfigEntry? activeConfigEntry = cutout.GetActiveConfigEntry();
                    if (activeConfigEntry != null)
                    {
                        if (activeConfigEntry.Value.FadeOutAfterDisplay == true)
                        {
                            UIWidget widget = cutout.GetComponent<UIWidget>();
                            HOTween.To(widget, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic));
                        }
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Scales the view evenly so that the widget height, divided by the root pixel-size
        /// adjustment, fills three quarters of the screen height. For example, a widget height of
        /// 400, an adjustment of 2 and a screen 1000 high give 750 / 200 = a scale of 3.75. The
        /// method is virtual, so subclasses can override it.
        /// </summary>
        protected virtual void PositionCardView(UICardView view)
        {
            UIWidget widget = view.resizeWidget;

            float actualUnscaledHeight = widget.height / UIRoot.GetPixelSizeAdjustment(view.gameObject);
            float screenHeight = Screen.height * 0.75f;

            float targetHeight = screenHeight / actualUnscaledHeight;

            view.transform.localScale = new Vector3(targetHeight, targetHeight, 1f);

            return;
        }
    }
}
