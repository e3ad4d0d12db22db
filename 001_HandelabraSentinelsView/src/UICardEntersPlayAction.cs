/*
 * After a card enters play, the keyword display is recomputed for every card view on screen, not
 * only the new card's view, and then the coroutine ends after one frame.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;
    using UnityEngine;
    using Engine.Controller;

    public class UICardEntersPlayAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            // Update KeywordsForCardView for each card view
            var views = UIGameView.Instance.FindAllCardViews();
            foreach (var view in views)
            {
                UICardViewFactory.UpdateKeywordsForCardView(view);
            }

            yield return null;
        }
    }
}
