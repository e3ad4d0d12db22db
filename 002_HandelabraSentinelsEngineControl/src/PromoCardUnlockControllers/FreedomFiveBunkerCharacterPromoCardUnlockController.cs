/*
 * Unlocks the Freedom Five Bunker promo after a victory. UpgradeMode, TurretMode and RechargeMode
 * must each have been discarded at least twice. BunkerCharacter must also have damaged
 * ProgenyCharacter with at least four different damage types.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class FreedomFiveBunkerCharacterPromoCardUnlockController : FreedomFivePromoCardUnlockController
    {
        public FreedomFiveBunkerCharacterPromoCardUnlockController(GameController gameController)
          : base(gameController, "Bunker", "FreedomFiveBunkerCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckModeDiscards() && CheckDamageTypes())
                IsUnlocked = true;
            return IsUnlocked;
        }

        private bool CheckModeDiscards()
        {
            // A deferred query that each Count below re-runs over the discard entries.
            var modeDiscards = Journal.DiscardCardEntries().Where(dc => dc.Card.IsMode);
            int upgradeModeDiscards = Enumerable.Count(modeDiscards.Where(dc => dc.Card.Identifier == "UpgradeMode"));
            int turretModeDiscards = Enumerable.Count(modeDiscards.Where(dc => dc.Card.Identifier == "TurretMode"));
            int rechargeModeDiscards = Enumerable.Count(modeDiscards.Where(dc => dc.Card.Identifier == "RechargeMode"));
            // All three counts must be at least 2; two Upgrade, two Turret and one Recharge
            // discard returns false.
            if (upgradeModeDiscards >= 2 && turretModeDiscards >= 2)
                return rechargeModeDiscards >= 2;
            return false;
        }

        private bool CheckDamageTypes()
        {
            // Distinct keeps each damage type once, so melee, melee, fire, cold and energy count
            // as 4. Entries with a null source are excluded before the identifier is read.
            return Enumerable.Count(Enumerable.Distinct(Enumerable.Select(Journal.DealDamageEntries().Where(dd =>
                {
                    if (dd.SourceCard != null && dd.SourceCard.Identifier == "BunkerCharacter")
                        return dd.TargetCard.Identifier == "ProgenyCharacter";
                    return false;
                }), dd => dd.DamageType))) >= 4;
        }
    }
}
