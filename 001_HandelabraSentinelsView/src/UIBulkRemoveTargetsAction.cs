/*
 * Animates cards losing target status once the engine has applied the change.
 * DidApplyActionChanges finds every view whose card is in CardsToRemoveTargets and runs
 * UIBulkMakeTargetsAction.PerformFadeAnimation with a -10 offset, so replacements appear shifted
 * the other way. No prompt is shown beforehand, so there is none to hide, and nothing animates
 * when no views match.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIBulkRemoveTargetsAction : UIGameAction
    {
        public UIBulkRemoveTargetsAction()
        {
        }

        public override bool ImplementsDidApplyActionChanges { get { return true; } }
        public override IEnumerator DidApplyActionChanges()
        {
            BulkRemoveTargetsAction removeTargetAction = gameAction as BulkRemoveTargetsAction;
            var views = UIGameView.Instance.FindAllCardViews().Where(v => removeTargetAction.CardsToRemoveTargets.Contains(v.Card));

            if (views.Count() > 0)
            {
                Debug.Log("Animating bulk remove target for " + views.Count() + " cards");
                yield return StartCoroutine(UIBulkMakeTargetsAction.PerformFadeAnimation(views, -10));
            }
            else
            {
                Debug.Log("No card views visible, so not animating bulk remove target.");
            }
        }
    }
}
