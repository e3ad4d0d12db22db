/*
 * Announces an ability activation before the engine applies it. WillApplyActionChanges casts
 * gameAction to ActivateAbilityAction and waits on a prompt that names the turn taker in italic
 * markup, the ability key and the card title, shown for GameConstants.PromptDuration.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TweenAlpha = global::TweenAlpha;

namespace Handelabra.Sentinels.View
{
    public class UIActivateAbilityAction : UIGameAction
    {
        public UIActivateAbilityAction()
        {
        }

	    public override bool ImplementsWillApplyActionChanges { get { return true; } }
	    public override IEnumerator WillApplyActionChanges()
	    {
		    ActivateAbilityAction action = gameAction as ActivateAbilityAction;

		    yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration("[i]" + action.ActivatableAbility.TurnTakerController.Name + "[/i] activates the " + action.ActivatableAbility.AbilityKey + " text on " + action.ActivatableAbility.CardController.Card.Title + "!", GameConstants.PromptDuration));
	    }
    }
}
