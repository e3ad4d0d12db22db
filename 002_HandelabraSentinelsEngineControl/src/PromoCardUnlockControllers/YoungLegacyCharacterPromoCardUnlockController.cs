/*
 * Unlock check for a Legacy promo: possible only with BaronBlade and Legacy on BaronBladeCharacter
 * and LegacyCharacter and WagnerMarsBase as the environment, and unlocked when Legacy's character
 * card flips right after the latest positive damage went from Baron Blade's character card to
 * Legacy's.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class YoungLegacyCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        /// <summary>
        /// Resolved once in the constructor; if any was missing then, CheckForUnlock never unlocks.
        /// </summary>
        TurnTakerController _legacy; TurnTakerController _baron; TurnTakerController _mars;
        public YoungLegacyCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Legacy", "YoungLegacyCharacter")
        {
            _legacy = GameController.FindTurnTakerController(TurnTakerIdentifier);
            _baron = GameController.FindTurnTakerController("BaronBlade");
            _mars = GameController.FindTurnTakerController("WagnerMarsBase");
        }
        public override bool IsUnlockPossibleThisGame()
        {
            bool isPossible = AreInGame(new string[] { "BaronBlade", "Legacy" }, new System.Collections.Generic.Dictionary<string, string> { { "BaronBlade", "BaronBladeCharacter" }, { "Legacy", "LegacyCharacter" } });
            // Without an environment the unlock is impossible; with one, it must be
            // WagnerMarsBase.
            if (GameController.FindEnvironmentTurnTakerController() != null)
            {
                isPossible &= GameController.FindEnvironmentTurnTakerController().TurnTaker.Identifier == "WagnerMarsBase";
            }
            else
            {
                isPossible = false;
            }
            return isPossible;
        }
        public override bool CheckForUnlock(GameAction action)
        {
            if (action is FlipCardAction && _legacy != null && _baron != null && _mars != null && (action as FlipCardAction).CardToFlip.Card == _legacy.CharacterCard)
            {
                // Amount > 0 skips entries for 0 damage, e.g. a 0-damage hit after Baron's hit
                // leaves Baron's as the latest.
                DealDamageJournalEntry lastDamageEntry = GameController.Game.Journal.MostRecentDealDamageEntry((DealDamageJournalEntry f) => f.Amount > 0);
                if (lastDamageEntry != null && lastDamageEntry.SourceCard != null && lastDamageEntry.SourceCard == _baron.CharacterCard && lastDamageEntry.TargetCard == _legacy.CharacterCard)
                {
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
