/*
 * After a damage increase is applied, this reports it on the damage display. A pretend increase
 * shows the standard pretend prompt, and a real positive increase adds a coloured modifier line
 * through UIDealDamageAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIIncreaseDamageAction: UIGameAction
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
            IncreaseDamageAction action = gameAction as IncreaseDamageAction;
            if(action.IsSuccessful)
            {
                if(action.IsPretend)
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
                else if(action.AmountToIncrease > 0)
                {
                    // Only real increases above zero reach this branch; an amount of 0 or less
                    // adds nothing.
                    string color = "[006400]";
                    string modifier;
                    // Nemesis increases get their own wording, and both texts bold the amount; an
                    // amount of 2 reads "increased the damage by [b]2[/b]".
                    if(action.IsNemesisEffect)
                    {
                        modifier = color + "[i]" + action.SourceString + "[/i] is a nemesis, increasing damage by [b]" + action.AmountToIncrease + "[/b].[-]";
                    }
                    else
                    {
                        modifier = color + "[i]" + action.SourceString + "[/i] increased the damage by [b]" + action.AmountToIncrease + "[/b].[-]";
                    }
                    UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
                    // The coroutine waits until AddModifier has finished with this damage action.
                    yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
                }
            }
            yield return null;
        }
    }
}
