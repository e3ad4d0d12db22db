/*
 * A card becoming a target is animated with UIBulkMakeTargetsAction's fade on that card's view. If
 * the card has no view on screen, the animation is skipped and only a log line is written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIMakeTargetAction : UIGameAction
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
            MakeTargetAction makeTargetAction = gameAction as MakeTargetAction;
            Card card = makeTargetAction.CardToMakeTarget;
            UICardView view = UIGameView.Instance.FindCardViewForCard(card);
            if (view != null)
            {
                Debug.Log("Animating make target action for " + card.Identifier);
                // The single view goes into a one-element array to fit the bulk animation's
                // parameters, with 10 as the second argument.
                yield return StartCoroutine(UIBulkMakeTargetsAction.PerformFadeAnimation(new UICardView[]{view}, 10));
            }
            else
            {
                Debug.Log("Not animating make target action for " + card.Identifier);
            }
        }
    }
}
