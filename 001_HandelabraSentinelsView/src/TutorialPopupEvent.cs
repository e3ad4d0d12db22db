/*
 * Base for tutorial entries tied to a game phase. It reads the required phase name, plus an
 * optional list of popups and an optional interaction hint. TutorialPhase, TutorialDecision and
 * TutorialSpecialActionEvent extend it with their own keys.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class TutorialPopupEvent
    {
        private List<TutorialPopup> _popups = new List<TutorialPopup>();

        public TutorialPopupEvent( JSONObject jsonObject )
        {
            this.Phase = (Phase) System.Enum.Parse( typeof(Phase), jsonObject.GetString( "phase" ) );
            if (jsonObject.ContainsKey("popups")) {
                JSONArray popups = jsonObject.GetArray("popups");
                foreach (JSONValue popup in popups)
                {
                    TutorialPopup tutorialPopup = new TutorialPopup(popup.Obj);
                    _popups.Add(tutorialPopup);
                }
            }
            if ( jsonObject.ContainsKey( "interactionHint" ) )
            {
                // Without interactionHint the property keeps the enum's default value. An
                // unrecognized name makes Enum.Parse throw.
                this.InteractionHint = (TutorialInteractionHint) System.Enum.Parse( typeof(TutorialInteractionHint), jsonObject.GetString( "interactionHint" ) );
            }
        }

        public Phase Phase { get; private set; }

        public IEnumerable<TutorialPopup> Popups
        {
            get { return _popups; }
        }

        public TutorialInteractionHint InteractionHint { get; private set; }
    }
}
