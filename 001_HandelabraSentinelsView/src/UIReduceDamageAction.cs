/*
 * After damage is reduced, adds a coloured note with the source and the amount to the damage
 * display of UIDealDamageAction, or shows the pretend prompt for a pretend action.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class UIReduceDamageAction : UIGameAction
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
            ReduceDamageAction action = gameAction as ReduceDamageAction;
            // Irreducible damage makes the action fail, so nothing is shown for it.
            if(action.IsSuccessful)
            {
                if(action.IsPretend)
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
                else if(action.AmountToReduce > 0)
                {
                    // A reduction of 2 gives "... reduced the damage by 2." with the number in
                    // bold, the whole note wrapped in a colour tag that [-] closes; a reduction of
                    // 0 adds no note.
                    string modifier = "[A00E11][i]" + action.SourceString + "[/i] reduced the damage by [b]" + action.AmountToReduce + "[/b].[-]";
                    UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
                    // Waits until the deal-damage view has taken the note in, so notes for one
                    // dealing of damage appear in the order their actions resolve.
                    yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
                }
            }
            yield return null;
        }
    }
}
