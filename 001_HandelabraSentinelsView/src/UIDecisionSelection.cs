/*
 * Turns a click on this Unity object into a coroutine that passes its decision and decision group
 * to the game view for selection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class UIDecisionSelection : MonoBehaviour
    {
        [System.NonSerialized]
        public IDecision Decision;

        [System.NonSerialized]
        public IEnumerable<IDecision> DecisionGroup;

        void OnClick()
        {
            DebugLogger.Log("UIDecisionSelection OnClick()", null);

            // The coroutine runs on this component, so it stops if this object is deactivated or
            // destroyed.
            StartCoroutine(UIGameView.Instance.SelectDecision(Decision, DecisionGroup));
        }
    }
}
