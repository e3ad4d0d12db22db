/*
 * When a game-over action succeeds, this records analytics and statistics, picks a fade colour
 * from the result, updates multiplayer room state and periodical awards, fades the screen and
 * opens the end-game menu. The action and the chosen colour are stored on a new
 * EndGameDataContainer, and that colour also tints the interaction-blocking sprite. The fade is
 * awaited before the menu is pushed, so the overlay is fully opaque when the view changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIGameOverAction: UIGameAction
    {
        /// <summary>
        /// Returning true opts this view into the DidPerformAction hook below.
        /// </summary>
        public override bool ImplementsDidPerformAction
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator DidPerformAction()
        {
            Debug.Log("UIGameOverAction DidPerformAction");
            GameOverAction action = gameAction as GameOverAction;

            // A failed game-over skips everything and only does the final single-frame yield.
            if(action.IsSuccessful)
            {
                // track for user analytics
                Analytics.LogGameOver(action);
                GameSerializer.SaveForFutureStatistics(action.GameController.Game);

                // The container sits on its own new GameObject and holds the action and the fade
                // colour chosen below.
                GameObject endGameDataContainerObject = new GameObject("EndGameDataContainer");
                EndGameDataContainer endGame = endGameDataContainerObject.AddComponent<EndGameDataContainer>();
                endGame.GameOverAction = action;

                // A victory uses the active hero's background colour, or the first hero's if the
                // active turn taker isn't a hero. Any other loss except an environment defeat uses
                // the first villain's colour. An environment defeat gives two named environments
                // fixed colours, and every other environment keeps this default.
                string colorHex = "000000";
                if(action.ResultIsVictory)
                {
                    if(action.GameController.ActiveTurnTaker != null && action.GameController.ActiveTurnTaker.IsHero)
                    {
                        colorHex = action.GameController.ActiveTurnTaker.BackgroundColor;
                    }
                    else
                    {
                        colorHex = action.GameController.AllHeroes.First().BackgroundColor;
                    }
                }
                else if(action.EndingResult != EndingResult.EnvironmentDefeat)
                {
                    colorHex = action.GameController.Game.VillainTurnTakers.First().BackgroundColor;
                }
                else
                {
                    TurnTaker envTurnTaker = action.GameController.FindEnvironmentTurnTakerController().TurnTaker;
                    if(envTurnTaker.Identifier == "WagnerMarsBase")
                    {
                        colorHex = "FF0000";
                    }
                    else if(envTurnTaker.Identifier == "SilverGulch1883")
                    {
                        colorHex = "551A8B";
                    }
                }

                endGame.FadeColor = HexColor.HexToRGB(colorHex);

                // In a multiplayer room, the "go" property is set and each player flagged AFK is
                // marked not AFK.
                if(MultiplayerManager.IsInRoom)
                {
                    MultiplayerManager.SetRoomProperty("go", true);

                    MultiplayerManager.GetAfkPlayers().ForEach(p =>
                    {
                        MultiplayerManager.SetAfk(false, p);
                    });
                }

                if(action.ResultIsVictory)
                {
                    string periodicalId = action.GameController.Game.PeriodicalObjectID;
                    // Awards are updated only for wins in games with a periodical ID, and the
                    // result is just logged.
                    if(periodicalId != null)
                    {
                        bool isMultiplayer = action.GameController.Game.IsMultiplayer;
                        var result = ScenarioManager.UpdateAwardForPeriodical(periodicalId, isMultiplayer);
                        Debug.Log($"Won an award: {result}, multiplayer: {isMultiplayer}");
                    }
                }

                GameSerializer.RemoveContinue();

                UIGameView.Instance.SetUserInteractionEnabled(false);

                MusicHelper.FadeOutMusicAndEffects();

                UIGameView.Instance.InteractionBlockerBlackSprite.color = endGame.FadeColor;
                // Alpha is reset to 0 so the tween always fades from transparent to opaque.
                UIGameView.Instance.InteractionBlockerBlackSprite.alpha = 0f;
                // WaitForCompletion holds this coroutine until the eased fade, lasting
                // MusicFadeOutTime, ends.
                yield return StartCoroutine(HOTween.To(UIGameView.Instance.InteractionBlockerBlackSprite, GameConstants.MusicFadeOutTime,
                                                      new TweenParms()
                                                           .Prop("alpha", 1f)
                                                           .Ease(EaseType.EaseInOutCubic))
                                                           .WaitForCompletion());

                // A MenuController is added to this object when none exists, before the push.
                if(MenuController.Instance == null)
                {
                    this.gameObject.AddComponent<MenuController>();
                }

                MenuController.PushViewController("EndGame");
            }
            yield return null;
        }
    }
}
