/*
 * Unlocks The Eternal Haka when a stored last-hero-standing record exists for base Haka and base
 * Haka now plays in The Final Wasteland. The win must end with Haka the only hero still up and
 * exactly three different Haka Of cards played.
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
    public class TheEternalHakaCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TheEternalHakaCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Haka", "TheEternalHakaCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            // Reads a stored flag keyed by Haka's base character; without it, this game cannot
            // qualify.
            if (GetPersistentValueFromView<bool>(GameController.WasLastHeroStandingKey("HakaCharacter")))
            {
                return AreInGame(new string[]
                {
                    "TheFinalWasteland",
                    "Haka"
                }, new Dictionary<string, string> { { "Haka", "HakaCharacter" } });
            }

            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (action is GameOverAction && (action as GameOverAction).ResultIsVictory)
            {
                //Haka is the only non-incapacitated hero
                if (IsOnlyNonIncapacitatedHero("Haka", "HakaCharacter"))
                {
                    //Haka played 3 different HakaOf* cards
                    if (Journal.PlayCardEntries().Where(e => e.CardPlayed.Owner.Identifier == "Haka" && e.CardPlayed.Identifier.Contains("HakaOf")).Select(e => e.CardPlayed.Identifier).Distinct().Count() == 3)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }
}
