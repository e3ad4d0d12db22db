/*
 * View action for added status effects that adds nothing to its base class.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIAddStatusEffectAction : UIGameAction
    {
        public UIAddStatusEffectAction()
        {
        }
    }
}
