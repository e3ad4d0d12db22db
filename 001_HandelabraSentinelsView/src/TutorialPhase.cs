/*
 * Tutorial popup event for one phase, flagged by "beforeTransition", which defaults to true when
 * the key is absent.
 */
using Boomlagoon.JSON;

namespace Handelabra.Sentinels.View
{
    public class TutorialPhase : TutorialPopupEvent
    {
        public TutorialPhase (JSONObject jsonObject) : base (jsonObject)
        {
            BeforeTransition = jsonObject.ContainsKey("beforeTransition") ? jsonObject.GetBoolean("beforeTransition") : true;
        }

        public bool BeforeTransition { get; private set; }
    }
}
