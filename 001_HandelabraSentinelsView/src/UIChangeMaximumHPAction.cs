/*
 * After a maximum-HP change succeeds, the affected card's view is redrawn. When RefreshDisplay
 * returns a different view object, that new view's location runs a layout pass so the replacement
 * is placed correctly.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using Engine.Controller;

    public class UIChangeMaximumHPAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            var action = this.gameAction as ChangeMaximumHPAction;
            if (action.IsSuccessful)
            {
                UICardView view = UIGameView.Instance.FindCardViewForCard(action.Card);
                if (view != null)
                {
                    UICardView newView = view.RefreshDisplay(true);
                    // If the same object comes back, the view updated in place and no layout pass
                    // is needed.
                    if (newView != view)
                    {
                        yield return StartCoroutine(newView.Location.RefreshLayout());
                    }
                }
            }
            yield return null;
        }
    }
}
