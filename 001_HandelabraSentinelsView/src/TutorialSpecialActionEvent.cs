/*
 * Tutorial popup event triggered by a special action. Its optional parameter string is compared by
 * equality in TutorialTurn, so an event without a parameter matches only a null parameter.
 */
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class TutorialSpecialActionEvent : TutorialPopupEvent
    {
        public TutorialSpecialActionEvent(JSONObject jsonObject) : base(jsonObject)
        {
            this.SpecialAction = (TutorialSpecialAction) System.Enum.Parse( typeof(TutorialSpecialAction), jsonObject.GetString( "specialAction" ) );
            if (jsonObject.ContainsKey("parameter")) {
                this.Parameter = jsonObject.GetString("parameter");
            }
        }

        public TutorialSpecialAction SpecialAction { get; private set; }

        public string Parameter { get; private set; }
    }
}
