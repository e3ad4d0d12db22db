/*
 * Before a message action runs, this plays a Guise effect when the message comes from one of two
 * specific cards and has matching text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIMessageAction: UIGameAction
    {
        public override bool ImplementsWillPerformAction
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator WillPerformAction()
        {
            MessageAction action = gameAction as MessageAction;
            if (action.CardSource != null)
            {
                // The effect runs only for the exact text "Good!" from WhereDidILeaveThat, or for
                // any message from GuiseCharacter that contains "funky dance".
                if (action.CardSource.Card.Identifier == "WhereDidILeaveThat" &&
                    action.Message == "Good!")
                {
                    // The effect is started but not awaited, so the action goes on while it plays.
                    StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseGood", 1f));
                }
                else if (action.CardSource.Card.Identifier == "GuiseCharacter" &&
                    action.Message.Contains("funky dance"))
                {
                    StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseIncapacitatedDance", 1f));
                }
            }
            yield return null;
        }
    }
}
