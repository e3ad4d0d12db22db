/*
 * After an immune-to-damage action is applied, this adds a coloured note that the target is immune
 * to the damage display, by passing the note to the shared UIDealDamageAction component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIImmuneToDamageAction: UIGameAction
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
            ImmuneToDamageAction action = gameAction as ImmuneToDamageAction;
            // No message is added for pretend or failed actions, or when the source card, the
            // damage action or its target is missing, because each of them is read to build the
            // text.
            if(!action.IsPretend && action.IsSuccessful && action.CardSource != null && action.CardSource.Card != null && action.DealDamageAction != null && action.DealDamageAction.Target != null)
            {
                string color = "[9F4900]";
                string modifier;
                modifier = color + "[i]" + action.CardSource.Card.Title + "[/i] made " + action.DealDamageAction.Target.Title + " immune to the damage![/b][-]";
                // The damage view is fetched from the UIGameActionFactory instance's GameObject.
                UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
                yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
            }
            yield return null;
        }
    }
}
