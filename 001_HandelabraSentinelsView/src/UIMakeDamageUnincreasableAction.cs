/*
 * When a make-unincreasable action succeeds, this shows the pretend prompt for pretend runs.
 * Otherwise it adds a note to the damage display through UIDealDamageAction, naming the source
 * that made the damage unable to be increased.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIMakeDamageUnincreasableAction : UIGameAction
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
            MakeDamageUnincreasableAction action = gameAction as MakeDamageUnincreasableAction;
            if(action.IsSuccessful)
            {
                // A pretend action gets only the shared pretend prompt, with no modifier line.
                if(action.IsPretend)
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
                else
                {
                    string modifier = action.SourceString + " made the damage unable to be increased.";
                    UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
                    // The shared damage view receives both the damage action and this action, and
                    // the coroutine waits for it to finish.
                    yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
                }
            }
            yield return null;
        }
    }
}
