/*
 * When a make-irreducible action succeeds, this shows the pretend prompt for pretend runs.
 * Otherwise it adds a plain, uncoloured note naming the source to the damage display through
 * UIDealDamageAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIMakeDamageIrreducibleAction : UIGameAction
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
            MakeDamageIrreducibleAction action = gameAction as MakeDamageIrreducibleAction;
            if (action.IsSuccessful)
            {
                // Pretend actions only show the shared pretend prompt and add no modifier.
                if (action.IsPretend)
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
                else
                {
                    string modifier = action.SourceString + " made the damage irreducible.";
                    // AddModifier gets the affected damage action and this action, and the
                    // coroutine waits for it.
                    UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
                    yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
                }
            }
            yield return null;
        }
    }
}
