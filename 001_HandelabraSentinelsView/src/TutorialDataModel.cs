/*
 * Parses tutorial JSON into per-round lists of TutorialTurn objects plus a pregame popup, then
 * answers the view's queries about the running game. Each object in the inner arrays of "rounds"
 * becomes a TutorialTurn that builds its own phases, decisions and special-action events. Every
 * query first picks a turn through FindTurnForTurnPhase from the round and the turn taker, then
 * delegates to that turn. When nothing matches, the query returns an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using I2.Loc;

namespace Handelabra.Sentinels.View
{
    public class TutorialDataModel
    {
        [NonSerialized]
        private List<List<TutorialTurn>> _rounds;

        public TutorialDataModel(string jsonText)
        {
            // Assigned before parsing, so the lookups can still index it when the JSON is
            // malformed. A parse failure is logged, the rounds read before it are kept, and
            // PregamePopup is left null.
            _rounds = new List<List<TutorialTurn>>();

            try
            {
                JSONObject jsonData = JSONObject.Parse(jsonText);

                JSONArray rounds = jsonData.GetArray("rounds");
                foreach (JSONValue round in rounds)
                {
                    JSONArray turns = round.Array;

                    List<TutorialTurn> tutorialTurns = new List<TutorialTurn>();
                    foreach (JSONValue turn in turns)
                    {
                        TutorialTurn tutorialTurn = new TutorialTurn(turn.Obj);
                        tutorialTurns.Add(tutorialTurn);
                    }
                    _rounds.Add(tutorialTurns);
                }

                JSONObject pregamePopup = jsonData.GetObject("pregamePopup");
                PregamePopup = new TutorialPopup(pregamePopup);
            }
            catch ( Exception e )
            {
                Debug.LogException(e);
            }
        }

        public TutorialPopup PregamePopup { get; private set; }

        public bool HasTutorialEnded(TurnPhase turnPhase, int round)
        {
            TutorialTurn tutorialTurn = FindTurnForTurnPhase(turnPhase, round);
            return tutorialTurn == null;
        }

        public IEnumerable<TutorialPopup> FindPopupsForTurnPhase(TurnPhase turnPhase, int round, bool beforeTransition)
        {
            TutorialTurn tutorialTurn = FindTurnForTurnPhase(turnPhase, round);
            if (tutorialTurn != null)
            {
                // A null turn phase is looked up as Phase.Start, in the first turn that
                // FindTurnForTurnPhase picks for it.
                Phase phase = (turnPhase == null) ? Phase.Start : turnPhase.Phase;
                TutorialPhase tutorialPhase = tutorialTurn.FindPhase(phase, beforeTransition);
                if (tutorialPhase != null)
                {
                    return tutorialPhase.Popups;
                }
            }

            return new List<TutorialPopup>();
        }

        public TutorialTurn FindTurnForTurnPhase(TurnPhase turnPhase, int round)
        {
            // The round number is a zero-based index: with three rounds in the JSON, round 2 reads
            // the last list and round 3 returns null, which HasTutorialEnded reports as ended.
            if (round < _rounds.Count)
            {
                List<TutorialTurn> turns = _rounds[round];
                if (turnPhase == null)
                {
                    return turns.FirstOrDefault();
                }
                // Turns match when their Identifier equals the turn taker's. If several match, the
                // first in JSON order wins.
                return turns.FirstOrDefault(t => t.Identifier == turnPhase.TurnTaker.Identifier);
            }

            return null;
        }

        public IEnumerable<TutorialDecision> FindDecisions( Game game, IDecision decision )
        {
            TutorialTurn tutorialTurn = FindTurnForTurnPhase(game.ActiveTurnPhase, game.Round);
            if (tutorialTurn != null)
            {
                return tutorialTurn.FindDecisions(game, decision);
            }

            return new List<TutorialDecision>();
        }

        public IEnumerable<TutorialSpecialActionEvent> FindSpecialActionEvents(Game game, TutorialSpecialAction specialAction, string parameter)
        {
            TutorialTurn tutorialTurn = FindTurnForTurnPhase(game.ActiveTurnPhase, game.Round);
            if (tutorialTurn != null)
            {
                return tutorialTurn.FindSpecialActionEvents(game, specialAction, parameter);
            }

            return new List<TutorialSpecialActionEvent>();
        }
    }
}
