/*
 * When a card stops being a target, fades its view out with the single-card form of the bulk
 * target animation and waits for it; a card with no view found is only logged.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIRemoveTargetAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator DidApplyActionChanges()
        {
            RemoveTargetAction removeTargetAction = gameAction as RemoveTargetAction;
            Card card = removeTargetAction.CardToRemoveTarget;
            UICardView view = UIGameView.Instance.FindCardViewForCard(card);
            // When no view is found for the card, nothing is animated and the action resolves at
            // once after the log line.
            if (view != null)
            {
                Debug.Log("Animating remove target action for " + card.Identifier);
                // The one-card form of the bulk remove, with its leftward offset.
                yield return StartCoroutine(UIBulkMakeTargetsAction.PerformFadeAnimation(new UICardView[]{view}, -10));
            }
            else
            {
                Debug.Log("Not animating remove target action for " + card.Identifier);
            }
        }
    }
}
