/*
 * Tracks a two-stage prerequisite before Omnitron-U can unlock. Flags under two keys record a win
 * by Omnitron X and Unity, first against base Omnitron and then against Cosmic Omnitron.
 * IsFlagPossibleThisGame offers the second stage only after the first flag is set, and
 * CheckForFlags writes the flag for whichever Omnitron is present. Once both flags exist,
 * IsUnlockPossibleThisGame allows the unlock itself. CheckForUnlock grants it on a win with Robot
 * Reclamation played and five different Unity equipment cards in play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class OmnitronUCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        /// <summary>
        /// Flag key for the first stage. CheckForFlags sets it, and both possibility checks read
        /// it.
        /// </summary>
        public const string OmnitronXAndUnityDefeatedOmnitronKey = "OmnitronUUnlockCondition1";
        public const string OmnitronXAndUnityDefeatedCosmicOmnitronKey = "OmnitronUUnlockCondition2";

        public OmnitronUCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "OmnitronX", "OmnitronUCharacter")
        {
        }

        public override bool IsFlagPossibleThisGame()
        {
            // Both stages need base Omnitron X and Unity in the game, with Unity not in its
            // Freedom Six form.
            if (IsInGame("OmnitronX","OmnitronXCharacter") && IsInGame("Unity") && !IsInGame("Unity","UnityFreedomSixCharacter"))
            {
                //Base Omnitron is in play, and we haven't completed it yet
                if (!HasFlagBeenSetToTrue(OmnitronXAndUnityDefeatedOmnitronKey))
                {
                    if (IsInGame("Omnitron", "OmnitronCharacter"))
                    {
                        return true;
                    }
                }
                //Cosmic Omnitron is in play, we have completed the first, but not the second yet
                else
                {
                    // Once the first flag is set, base Omnitron games no longer qualify, and only
                    // Cosmic Omnitron can advance the second stage.
                    if(!HasFlagBeenSetToTrue(OmnitronXAndUnityDefeatedCosmicOmnitronKey))
                    {
                        if (IsInGame("Omnitron", "CosmicOmnitronCharacter"))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public override void CheckForFlags(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                if(IsInGame("Omnitron","OmnitronCharacter"))
                {
                    //Never incapacitated Omnitron X or Unity
                    if(!WasEverIncapacitated(httc => httc.TurnTaker.Identifier == "OmnitronX" || httc.TurnTaker.Identifier == "Unity"))
                    {
                        SetFlag(OmnitronXAndUnityDefeatedOmnitronKey, true);
                        ContinueCheckingForFlags = false;
                        return;
                    }
                }
                else if(IsInGame("Omnitron", "CosmicOmnitronCharacter"))
                {
                    //Omnitron X incapacitated, Unity alive
                    if(WasEverIncapacitated(httc => httc.TurnTaker.Identifier == "OmnitronX") && !WasEverIncapacitated(httc => httc.TurnTaker.Identifier == "Unity"))
                    {
                        SetFlag(OmnitronXAndUnityDefeatedCosmicOmnitronKey, true);
                        ContinueCheckingForFlags = false;
                        return;
                    }
                }
            }
        }

        public override bool IsUnlockPossibleThisGame()
        {
            //The flags are set that we've played against both versions of Omnitron
            if (HasFlagBeenSetToTrue(OmnitronXAndUnityDefeatedOmnitronKey) && HasFlagBeenSetToTrue(OmnitronXAndUnityDefeatedCosmicOmnitronKey))
            {
                //Unity must be in this game
                if(IsInGame("Unity"))
                {
                    //Must not be a promo hero playing
                    return AreNotInGame(new string[]
                    {
                        "Unity",
                        "Tachyon",
                        "OmnitronX"
                    },new Dictionary<string, string> { { "Unity", "UnityFreedomSixCharacter" } });
                }
            }
            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Robot Reclamation was played this game
                if (WasPlayedThisGame("RobotReclamation"))
                {
                    //The hero won with 5 or more different Equipment on Unity's side
                    if (FindCardsWhere(c => c.Owner.Identifier == "Unity" && c.DoKeywordsContain("equipment") && c.IsInPlayAndHasGameText).Select(c => c.Identifier).Distinct().Count() >= 5)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }
}
