/*
 * Updates the screen after a cancel action has been applied, according to what was cancelled. When
 * damage is cancelled, it sends a coloured line naming the cancelling card to
 * UIDealDamageAction.AddModifier, so the line joins that damage's modifier list. When a card play
 * is cancelled, it asks the UIPlayCardAction on the same object to dismiss the card that play was
 * showing.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;
    using UnityEngine;
    using Engine.Controller;

    public class UICancelAction : UIGameAction
    {

        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            var action = gameAction as CancelAction;

            // Pretend or failed cancels, and cancels with nothing to cancel, leave the screen
            // unchanged.
            if (!action.IsPretend && action.IsSuccessful && action.ActionToCancel != null)
            {
                if (action.ActionToCancel is DealDamageAction)
                {
                    var dealDamageAction = action.ActionToCancel as DealDamageAction;

                    // The line needs both a cancelling card and a titled target. Without them,
                    // nothing is added.
                    if (action.CardSource != null && action.CardSource.Card != null && dealDamageAction.Target != null && dealDamageAction.Target.Title != null)
                    {
                        string color = "[9F4900]";
                        string line = string.Format("[i]{0}[/i] prevented the damage![/b][-]", action.CardSource.Card.Title);
                        string modifier = color + line;

                        UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();


                        // AddModifier keys the text by the cancelled damage action, not by this
                        // cancel action.
                        yield return StartCoroutine(dealDamage.AddModifier(dealDamageAction, action, modifier));
                    }
                }
                else if (action.ActionToCancel is PlayCardAction)
                {
                    var playCardAction = action.ActionToCancel as PlayCardAction;
                    UIPlayCardAction uiPlayCard = this.GetComponent<UIPlayCardAction>();
                    yield return StartCoroutine(uiPlayCard.DismissAssociatedCard(playCardAction.CardToPlay, true));
                }
            }
        }
    }
}
