/*
 * Holds one turn taker's tutorial script for a round: its phase popups, decisions and
 * special-action events, parsed in JSON order from optional arrays. TutorialDataModel selects a
 * turn by Identifier and then calls these Find methods with the live game. Decision and
 * special-action lookups also require the entry's phase to equal the game's active phase.
 */
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class TutorialTurn
    {
        private List<TutorialPhase> _phases = new List<TutorialPhase>();
        private List<TutorialDecision> _decisions = new List<TutorialDecision>();
        private List<TutorialSpecialActionEvent> _specialActionEvents = new List<TutorialSpecialActionEvent>();

        public TutorialTurn(JSONObject jsonObject)
        {
            // Without "identifier" this stays null, and the turn will not match a turn taker that
            // has an identifier.
            if (jsonObject.ContainsKey("identifier")) Identifier = jsonObject.GetString("identifier");
            if (jsonObject.ContainsKey("phases"))
            {
                JSONArray phases = jsonObject.GetArray("phases");
                foreach (JSONValue jsonPhase in phases)
                {
                    TutorialPhase tutorialPhase = new TutorialPhase(jsonPhase.Obj);
                    _phases.Add(tutorialPhase);
                }
            }
            if (jsonObject.ContainsKey("decisions"))
            {
                JSONArray decisions = jsonObject.GetArray("decisions");
                foreach (JSONValue jsonDecision in decisions)
                {
                    TutorialDecision tutorialDecision = new TutorialDecision(jsonDecision.Obj);
                    _decisions.Add(tutorialDecision);
                }
            }
            if (jsonObject.ContainsKey("specialActions"))
            {
                JSONArray specialActionEvents = jsonObject.GetArray("specialActions");
                foreach ( JSONValue jsonSpecialActionEvent in specialActionEvents )
                {
                    TutorialSpecialActionEvent tutorialSpecialActionEvent = new TutorialSpecialActionEvent(jsonSpecialActionEvent.Obj);
                    _specialActionEvents.Add(tutorialSpecialActionEvent);
                }
            }
        }

        public string Identifier { get; private set; }

        public TutorialPhase FindPhase(Phase phase, bool beforeTransition)
        {
            // Returns the first phase matching both values, so a later duplicate entry for the
            // same phase and transition side is never used.
            return _phases.FirstOrDefault(p => p.Phase == phase && p.BeforeTransition == beforeTransition);
        }

        public IEnumerable<TutorialDecision> FindDecisions( Game game, IDecision decision )
        {
            // Where is lazy, so game.ActiveTurnPhase is read only when the caller enumerates, and
            // it must be non-null at that point. Every matching decision is returned, not just the
            // first.
            return _decisions.Where(d => d.SelectionType == decision.SelectionType && d.Phase == game.ActiveTurnPhase.Phase && d.SequenceIndex == decision.SequenceIndex);
        }

        public IEnumerable<TutorialSpecialActionEvent> FindSpecialActionEvents(Game game, TutorialSpecialAction specialAction, string parameter)
        {
            return _specialActionEvents.Where(s => s.SpecialAction == specialAction && s.Phase == game.ActiveTurnPhase.Phase && s.Parameter == parameter);
        }
    }
}
