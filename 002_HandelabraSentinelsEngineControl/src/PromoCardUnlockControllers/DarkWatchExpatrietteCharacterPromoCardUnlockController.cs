/*
 * Decides whether the Dark Watch Expatriette promo unlocks. The game must include base Baron
 * Blade, base Expatriette and Rook City, and the win must come on a turn where Unload was played
 * and guns carried the attack. The checks run only on a victorious game-over action, and they are
 * nested so that each test gates the next.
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
    public class DarkWatchExpatrietteCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public DarkWatchExpatrietteCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Expatriette", "DarkWatchExpatrietteCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            // The dictionary pins Baron Blade and Expatriette to their base character identifiers,
            // while Rook City is named only by its turn taker.
            return AreInGame(new string[] { "BaronBlade", "Expatriette", "RookCity" }, new Dictionary<string, string> { { "BaronBlade", "BaronBladeCharacter" }, { "Expatriette", "ExpatrietteCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            //Hero victory
            if (action is GameOverAction && (action as GameOverAction).ResultIsVictory)
            {
                //Unload was played this turn
                if (WasPlayedThisTurn("Unload"))
                {
                    // Needs at least three power uses this turn from gun cards that Expatriette
                    // owns; two gun powers plus one non-gun power leave the count at 2 and fail.
                    if (GetUsePowerEntriesThisTurn().Where(e => e.CardWithPower.Owner.Name == "Expatriette" && e.CardWithPower.IsGun).Count() >= 3)
                    {
                        if (GetDealDamageEntriesThisTurn().Where(e => e.TargetCard.Identifier == "BaronBladeCharacter" && e.CardThatCausedDamageToOccur.IsGun).Count() >= 3)
                        {
                            // Reaching this line means Baron Blade took at least three hits this
                            // turn, so a most recent entry exists. That last blow must also come
                            // from a gun.
                            if (Journal.MostRecentDealDamageEntry(e => e.TargetCard.Identifier == "BaronBladeCharacter").CardThatCausedDamageToOccur.IsGun)
                            {
                                IsUnlocked = true;
                            }
                        }
                    }
                }
            }

            // Nothing here clears IsUnlocked, so once it is set it is returned for every later
            // action.
            return IsUnlocked;
        }
    }
}
