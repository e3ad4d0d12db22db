/*
 * Runs a two-game unlock for the TermiNation Bunker card. In a game with Bunker, Omnitron and
 * OmnitronIV, CheckForFlags sets the DefeatOmnitron flag on a win where Bunker is in hero position
 * 1, is not incapacitated and is under 10 HP. IsUnlockPossibleThisGame then needs that flag, the
 * Cosmic Omnitron character, OmnitronIV, and Bunker in the last hero position. CheckForUnlock
 * unlocks on a win with Bunker standing below 10 HP.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TermiNationBunkerCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public const string DefeatOmnitron = "TermiNationBunkerUnlockCondition";

        public TermiNationBunkerCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Bunker", "TermiNationBunkerCharacter")
        {
        }

        public override bool IsFlagPossibleThisGame()
        {
            // Returns false once the flag is already true, so the first stage stops being checked
            // after it succeeds.
            if (IsInGame("Bunker", "BunkerCharacter") && IsInGame("OmnitronIV",null) && !HasFlagBeenSetToTrue(DefeatOmnitron) && IsInGame("Omnitron", "OmnitronCharacter"))
            {
                return true;
            }

            return false;
        }

        public override void CheckForFlags(GameAction action)
        {
            if (IsGameOverVictory(action) && IsInGame("Omnitron", "OmnitronCharacter") && FindHeroPosition("Bunker") == 1 && !IsIncapacitated("Bunker"))
            {
                if (FindCard("BunkerCharacter").HitPoints.Value < 10)
                {
                    SetFlag(DefeatOmnitron, true);
                    ContinueCheckingForFlags = false;
                }
            }
        }

        public override bool IsUnlockPossibleThisGame()
        {
            if (HasFlagBeenSetToTrue(DefeatOmnitron))
            {
                if (AreInGame(new string[] { "Omnitron", "Bunker", "OmnitronIV" }, new Dictionary<string, string>() { { "Omnitron", "CosmicOmnitronCharacter" }, { "Bunker", "BunkerCharacter" } }))
                {
                    // Bunker must sit last, for example position 3 in a three-hero game.
                    return FindHeroPosition("Bunker") == NumberOfHeroes;
                }
            }

            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && !IsIncapacitated("Bunker"))
            {
                if (FindCard("BunkerCharacter").HitPoints.Value < 10)
                {
                    IsUnlocked = true;
                }
            }

            return IsUnlocked;
        }

    }
}
