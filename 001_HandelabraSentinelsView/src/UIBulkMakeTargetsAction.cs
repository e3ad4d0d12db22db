/*
 * Presents a batch of cards becoming targets. Before the change, WillApplyActionChanges shows a
 * count prompt when more than one affected card is in play with game text. Afterwards,
 * DidApplyActionChanges hides that prompt and cross-fades every visible view of those cards
 * through PerformFadeAnimation. The fade builds a replacement view beside each old one, fades the
 * two in opposite directions, destroys the old views, then asks each affected table or grid to lay
 * itself out again. UIBulkRemoveTargetsAction reuses the same animation.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UICardViewFactory = Handelabra.Sentinels.View.UICardViewFactory;
using UICardLocation = Handelabra.Sentinels.View.UICardLocation;
using UIGameView = Handelabra.Sentinels.View.UIGameView;

namespace Handelabra.Sentinels.View
{
    public class UIBulkMakeTargetsAction : UIGameAction
    {
        public UIBulkMakeTargetsAction()
        {
        }

        public override bool ImplementsWillApplyActionChanges { get { return true; } }
        public override IEnumerator WillApplyActionChanges()
        {
            BulkMakeTargetsAction makeTargetsAction = gameAction as BulkMakeTargetsAction;
            // Cards out of play or without game text are not counted: three cards with one of them
            // not in play prompt "2 targets enter play...".
            int numberOfVisibleCardsToEnterPlay = makeTargetsAction.CardsToMakeTargets.Where(c => c.IsInPlayAndHasGameText).Count();

            // we don't prompt with 1
            if (numberOfVisibleCardsToEnterPlay > 1)
            {
                UIGameView.Instance.ShowPrompt(numberOfVisibleCardsToEnterPlay + " targets enter play...");
            }
            
            yield return null;
        }

        public override bool ImplementsDidApplyActionChanges { get { return true; } }
        public override IEnumerator DidApplyActionChanges()
        {
            UIGameView.Instance.HidePrompt();
            BulkMakeTargetsAction makeTargetsAction = gameAction as BulkMakeTargetsAction;
            // Lazy query: each Count() re-runs it, and PerformFadeAnimation takes the snapshot
            // actually animated.
            var views = UIGameView.Instance.FindAllCardViews().Where(v => makeTargetsAction.CardsToMakeTargets.Contains(v.Card));
            
            if (views.Count() > 0)
            {
                Debug.Log("Animating bulk make target for " + views.Count() + " cards");
                yield return StartCoroutine(PerformFadeAnimation(views, 10));
            }
            else
            {
                Debug.Log("No card views visible, so not animating bulk make target.");
            }
        }

        /// <summary>
        /// xOffset shifts each new view horizontally from the old view's local position, +10 here
        /// and -10 for removal. All views fade together, not one after another.
        /// </summary>
        public static IEnumerator PerformFadeAnimation(IEnumerable<UICardView> cardViews, int xOffset)
        {
            // Snapshot first, because the new views created below share the same Card, and
            // re-enumerating a lazy cardViews query mid-loop could pick them up too.
            var oldCardViews = cardViews.ToList();
            var newCardViews = new List<UICardView>();
            foreach (var v in oldCardViews)
            {
                Transform oldParent = v.gameObject.transform.parent;
                var v_pos = v.gameObject.transform.localPosition;
                var v_rot = v.gameObject.transform.localRotation;
                // Forces full opacity so the fade-out always starts from 1, even if the view was
                // partly faded.
                v.GetComponent<UIWidget>().alpha = 1f;
                var card_view = UICardViewFactory.CreateCard(v.Card, v.CardType, oldParent.gameObject, true, true, true, false, true, null, v.Location).GetComponent<UICardView>();
                card_view.transform.localPosition = new Vector3(v_pos.x + xOffset, v_pos.y, v_pos.z);
                card_view.transform.localRotation = v_rot;
                card_view.GetComponent<UIWidget>().alpha = 0f;
                TweenAlpha.Begin(v.gameObject, GameConstants.FadeUpdateCardDuration, 0f);
                TweenAlpha.Begin(card_view.gameObject, GameConstants.FadeUpdateCardDuration, 1f);

                newCardViews.Add(card_view);
            }

            // Waits the same duration given to both tweens, so old views are destroyed only once
            // fully faded.
            yield return new WaitForSeconds(GameConstants.FadeUpdateCardDuration);

            foreach (var v in oldCardViews)
            {
                UICardViewFactory.DestroyCardView(v);
            }

            // Distinct, so a container holding several new views is flagged once; only UITable and
            // UIGrid containers are repositioned, and others are left as they are.
            var containers = newCardViews.Select(v => v.FindWidgetContainer()).Distinct();
            foreach (var container in containers)
            {
                if (container is UITable)
                {
                    (container as UITable).repositionNow = true;
                }
                else if (container is UIGrid)
                {
                    (container as UIGrid).repositionNow = true;
                }
            }

            yield return null;
        }
    }
}
