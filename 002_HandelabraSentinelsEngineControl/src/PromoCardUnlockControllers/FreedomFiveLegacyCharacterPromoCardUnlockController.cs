/*
 * Unlocks the Freedom Five Legacy promo after a victory. Damage reduced or prevented by Legacy's
 * cards must total at least 20 and exceed the damage those cards increased. DangerSense must also
 * have entered play at least once.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class FreedomFiveLegacyCharacterPromoCardUnlockController : FreedomFivePromoCardUnlockController
    {
        public FreedomFiveLegacyCharacterPromoCardUnlockController(GameController gameController)
          : base(gameController, "Legacy", "FreedomFiveLegacyCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckLegacyDamagePrevention() && CheckDangerSense())
                IsUnlocked = true;
            return IsUnlocked;
        }

        private bool CheckLegacyDamagePrevention()
        {
            int damageReduced = Enumerable.Sum(Enumerable.Select(Journal.ReduceDamageEntries(rd => rd.CardSource.Owner.Identifier == "Legacy"), dr => dr.AmountOfDamageReduced));
            int damagePrevented = Enumerable.Sum(Enumerable.Select(Journal.ImmuneToDamageEntries(pd => pd.CardSource.Owner.Identifier == "Legacy"), pd => pd.AmountPrevented));
            // Reduction and prevention are pooled into one total. For example, 15 reduced plus 5
            // prevented gives 20.
            int damageReducedOrPrevented = damageReduced + damagePrevented;
            int damageIncreased = Enumerable.Sum(Enumerable.Select(Journal.IncreaseDamageEntries(id => id.CardSource.Owner.Identifier == "Legacy"), id => id.AmountOfDamageIncreased));
            // Both tests must hold: with 20 reduced or prevented and 20 increased, the strict
            // comparison returns false.
            if (damageReducedOrPrevented >= 20)
                return damageReducedOrPrevented > damageIncreased;
            return false;
        }

        private bool CheckDangerSense()
        {
            // Any DangerSense entering play counts, whoever owns it.
            return Enumerable.Count(Journal.CardEntersPlayEntries().Where(c => c.Card.Identifier == "DangerSense")) > 0;
        }
    }
}
