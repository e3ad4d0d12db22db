/*
 * Unlock check for a Legacy promo: possible only with Ambuscade and SilverGulch1883 in the game
 * and Legacy absent, and unlocked by a victory in which every hero character card that has HP ends
 * at 9 or less.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class AmericasGreatestLegacyCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public AmericasGreatestLegacyCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Legacy", "AmericasGreatestLegacyCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return AreInGame(new string[] { "Ambuscade", "SilverGulch1883" }) && !IsInGame("Legacy"); }
        public override bool CheckForUnlock(GameAction action)
        {
            if (action is GameOverAction && (action as GameOverAction).ResultIsVictory)
            {
                // Cards without HP are dropped first; e.g. heroes at 9 and 4 unlock, while one at
                // 10 blocks it.
                if (GameController.AllHeroes.SelectMany((HeroTurnTaker htt) => htt.CharacterCards).Where((Card c) => c.HitPoints.HasValue).All((Card c) => c.HitPoints.Value <= 9))
                {
                    Log.Debug("Ambuscade has been defeated in Silver Gulch with heroes other than Legacy, and none of them have greater than 9 HP.");
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
