/*
 * Runs the top HUD bar: it shows the current turn taker and phase, flashes both backing sprites
 * during ephemeral phases, manages the skip button's decision answer, and opens the help, undo,
 * effects list and menu dialogs through UIGameView. Start saves the sprites' colours so
 * UpdateLabels can restore them when a phase is not ephemeral. In a multiplayer room, Update
 * refreshes the undo vote marker every frame from UIGameView's list of voting players. Each dialog
 * opener does nothing unless UIGameView reports that dialogs can be shown.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
    public class UIHudBar : MonoBehaviour
    {
        // What shows the description of the TurnTaker we're currently playing on
        public UILabel NameLabel;

        // The UI gameobject containing the phase label on the Hud
        public UILabel PhaseLabel;

        // The button for opening the menu
        public UIButton menuButton;

        // The button for opening the help dialog
        public UIButton helpButton;

        // The button for opening the undo dialog
        public UIButton undoButton;

        // The UI gameobject containing the Skip Button prefab instance
        public UIButton skipButton;

        /// <summary>
        /// Shows which players have voted for undo; refreshed every frame in Update.
        /// </summary>
        public UIVoteMarker UndoVoteMarker;

        /// <summary>
        /// Handed to the skip button's decision answer as its vote marker, and hidden when skip is
        /// disabled.
        /// </summary>
        public UIVoteMarker SkipVoteMarker;

        // Backing image for the name label
        public UISprite NameSprite;

        // The tweener that flashes the name sprite
        public TweenColor NameSpriteTweenColor;

        // Backing image for the phase label
        public UISprite PhaseSprite;

        // The tweener that flashes the phase sprite
        public TweenColor PhaseSpriteTweenColor;

        // These images are set to white by TweenColor. Need to save their original colour when we start the game.
        private Color _originalNameColor;
        private Color _originalPhaseColor;

        private void Start()
        {
            // UpdateLabels puts these saved values back when a phase is not ephemeral.
            _originalNameColor = NameSprite.color;
            _originalPhaseColor = PhaseSprite.color;
        }

        private void Update()
        {
            // Undo votes are only shown while in a multiplayer room, and only when a marker is
            // assigned.
            if (UndoVoteMarker != null && MultiplayerManager.IsInRoom)
            {
                IEnumerable<Player> votingPlayers = UIGameView.Instance.GetPlayersVotingForUndo();
                UndoVoteMarker.ShowVotesForPlayers(votingPlayers);
            }
        }

        public void SetSkipButtonEnabled(bool enabled, UIDecisionPresentation presentation)
        {
            // Tutorial mode always keeps the skip button hidden.
            enabled = enabled && !UIGameView.Instance.IsTutorialMode;

            skipButton.gameObject.SetActive(enabled);

            // Each enabled call with a presentation adds a new UIDecisionAnswer; enabled with a
            // null presentation only shows the button and leaves any existing answer in place.
            if (enabled && presentation != null)
            {
                UIDecisionAnswer decisionAnswer = skipButton.gameObject.AddComponent<UIDecisionAnswer>();
                decisionAnswer.DecisionPresentation = presentation;
                decisionAnswer.AllowClick = true;
                decisionAnswer.SupportDoubleClick = false;
                decisionAnswer.VoteMarker = SkipVoteMarker;
                // The skip answer uses index -1, which is not a position in any choice list.
                decisionAnswer.AnswerIndex = -1;

                UILabel skipLabel = skipButton.GetComponentInChildren<UILabel>();
                // Button text comes from the presentation, so it can differ per decision.
                skipLabel.text = presentation.SkipText;
            }
            else if(!enabled)
            {
                // Disabling removes the answer component, if any, and hides the skip vote marker.
                UIDecisionAnswer decisionAnswer = skipButton.gameObject.GetComponent<UIDecisionAnswer>();
                if (decisionAnswer != null)
                {
                    Destroy(decisionAnswer);
                }
                SkipVoteMarker.gameObject.SetActive(false);
            }
        }

        public void UpdateLabels(TurnPhase turnPhase)
        {
            if (turnPhase != null)
            {
                NameLabel.text = turnPhase.TurnTaker.DeckDefinition.ShortName;
                PhaseLabel.text = turnPhase.FriendlyPhaseName;

                // Ephemeral phases flash both backings; otherwise the tweens stop and the colours
                // go back to those saved in Start, since a stopped tween leaves its last colour.
                if (turnPhase.IsEphemeral)
                {
                    NameSpriteTweenColor.enabled = true;
                    PhaseSpriteTweenColor.enabled = true;
                }
                else
                {
                    NameSpriteTweenColor.enabled = false;
                    NameSprite.color = _originalNameColor;

                    PhaseSpriteTweenColor.enabled = false;
                    PhaseSprite.color = _originalPhaseColor;
                }
            }
            else
            {
                // With no phase yet, shows a start label and names the game's first turn taker
                // when a game controller exists.
                NameLabel.text = string.Empty;
                PhaseLabel.text = "START OF GAME";

                if (UIGameView.Instance != null && UIGameView.Instance.GameController != null)
                {
                    TurnTaker firstPlayer = UIGameView.Instance.GameController.Game.TurnTakers.FirstOrDefault();

                    if (firstPlayer != null)
                    {
                        NameLabel.text = firstPlayer.DeckDefinition.ShortName;
                    }
                }
            }
        }

        public void ShowHelp()
        {
            if (UIGameView.Instance.CanShowDialogs)
            {
                UIGameView.Instance.HelpPanelContainer.gameObject.SetActive(true);

                TurnPhase activeTurnPhase = UIGameView.Instance.GameController.ActiveTurnPhase;

                if (activeTurnPhase != null)
                {
                    // Picks a help page from the active phase: hero play and power phases and
                    // villain and environment turns each have a page, and anything else opens the
                    // first page.
                    if(activeTurnPhase.TurnTaker.IsHero && activeTurnPhase.Phase == Phase.PlayCard)
                    {
                        UIGameView.Instance.HelpPanel.ShowPage("gameplay", "playing-cards");
                    }
                    else if (activeTurnPhase.TurnTaker.IsHero && activeTurnPhase.Phase == Phase.UsePower)
                    {
                        UIGameView.Instance.HelpPanel.ShowPage("gameplay", "using-powers");
                    }
                    else if (activeTurnPhase.TurnTaker.IsVillain)
                    {
                        UIGameView.Instance.HelpPanel.ShowPage("gameplay", "turn-villain");
                    }
                    else if (activeTurnPhase.TurnTaker.IsEnvironment)
                    {
                        UIGameView.Instance.HelpPanel.ShowPage("gameplay", "turn-environment");
                    }
                    else
                    {
                        UIGameView.Instance.HelpPanel.ShowFirstPage();
                    }

                    // An extra effect plays when the active turn taker's identifier is "Guise",
                    // whichever page was opened.
                    if (activeTurnPhase.TurnTaker.Identifier == "Guise")
                    {
                        StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseHelp", 0.2f));
                    }
                }
                else
                {
                    UIGameView.Instance.HelpPanel.ShowFirstPage();
                }
            }
        }

        public void ShowUndo()
        {
            if (UIGameView.Instance.CanShowDialogs)
            {
                UIGameView.Instance.UndoDialog.Show();
            }
        }

        public void ShowEffectsList()
        {
            if (UIGameView.Instance.CanShowDialogs)
            {
                UIGameView.Instance.EffectListPanel.Show();
            }
        }

        public void ShowMenu()
        {
            if (UIGameView.Instance.CanShowDialogs)
            {
                UIGameView.Instance.ShowMenu();
            }
        }

        public void ShowActiveTurnTaker()
        {
            // Runs as a coroutine on this bar, so it stops if the bar's game object is deactivated
            // or destroyed.
            StartCoroutine(UIGameView.Instance.ShowActiveTurnTaker());
        }
    }
}
