/*
 * After damage is redirected, adds a note naming the source and the new target to the damage
 * display of UIDealDamageAction, or shows the pretend prompt instead when the action is a pretend
 * one.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class UIRedirectDamageAction : UIGameAction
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
            RedirectDamageAction action = gameAction as RedirectDamageAction;
            // Damage that cannot be redirected makes the action fail, so nothing is shown for it.
            if (action.IsSuccessful)
            {
                if (action.IsPretend)
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
                else
                {
                    // The [i] tags are label markup that set the source and target names in
                    // italics.
                    string modifier = "[i]" + action.SourceString + "[/i] redirected the damage to [i]" + action.NewTarget.Title + "[/i].";
                    UIDealDamageAction dealDamage = UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>();
                    // Hands the redirected dealing of damage, this action and the note to the
                    // deal-damage view, and waits until AddModifier is done before the game goes
                    // on.
                    yield return StartCoroutine(dealDamage.AddModifier(action.DealDamageAction, action, modifier));
                }
            }
            yield return null;
        }
    }
}
