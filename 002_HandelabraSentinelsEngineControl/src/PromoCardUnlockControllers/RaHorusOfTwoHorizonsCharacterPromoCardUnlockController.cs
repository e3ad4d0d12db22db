/*
 * Unlock check needing Ra with RaCharacter and TheEnnead present.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class RaHorusOfTwoHorizonsCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public RaHorusOfTwoHorizonsCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Ra", "RaHorusOfTwoHorizonsCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return AreInGame(new string[] { "Ra", "TheEnnead" }, new Dictionary<string, string> { { "Ra", "RaCharacter" } }); }
        public override bool CheckForUnlock(GameAction action)
        {
            // Checked only on the action that flips RaCharacter; both helper checks below must
            // then pass, one on final damage between villain targets and RaCharacter, one on the
            // six listed cards moving from play to out of game this turn.
            if (DidJustFlip(action, "RaCharacter"))
            {
                if (DidDealFinalDamage((Card c) => c.IsVillain && c.IsTarget, "RaCharacter") && WereCardsMovedFromInPlayToOutOfGameThisTurn(new string[] { "TheStaffOfRa", "FlameBarrier", "FleshOfTheSunGod", "LivingConflagration", "SolarFlare", "WrathfulGaze" }))
                {
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
