/*
 * After a damage-type change succeeds, it shows the pretend prompt if the change was only a trial.
 * Otherwise it adds a line naming the source and the new type as a modifier on the damage action
 * that was altered.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;
    using UnityEngine;
    using Engine.Controller;

    public class UIChangeDamageTypeAction : UIGameAction
    {

        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            var action = gameAction as ChangeDamageTypeAction;

            if (action.IsSuccessful)
            {
                if (action.IsPretend)
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
                else
                {
                    string modifier = string.Format("{0} changed the damage type to {1}.", action.SourceString, action.DamageType);

                    UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();


                    // The modifier is keyed to the altered DealDamageAction, so it prints with
                    // that damage's own summary.
                    yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
                }
            }

            yield return null;
        }
    }
}
