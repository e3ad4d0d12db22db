using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Holds the label, sprite and button for one damage-type choice.
    /// </summary>
    public class UIDamageTypeButton:MonoBehaviour
    {

        public UILabel Label;

        public UISprite DamageTypeSprite;

        public UIButton Button;

        //None of the DamageTypeButtons have game controller methods
        //but this is a reference to the decision answer that spawned it
        public UIDecisionAnswer DecisionAnswer;

    }
}
