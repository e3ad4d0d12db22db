/*
 * Sets the unlock for the TermiNation Absolute Zero card when Absolute Zero's character meets
 * three checks with a threshold of 10 during a non-hero turn phase: dealing damage in one hit to a
 * non-hero target, taking damage this turn, and healing HP.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TermiNationAbsoluteZeroCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TermiNationAbsoluteZeroCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "AbsoluteZero", "TermiNationAbsoluteZeroCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("AbsoluteZero", "AbsoluteZeroCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // Checks run only after the game has started and outside hero phases, and nothing here
            // clears IsUnlocked once it is true.
            if (GameController.HasGameStarted && GameController.ActiveTurnPhase != null && !GameController.ActiveTurnPhase.IsHero)
            {
                if (HasDealtMoreDamageInOneShotThisTurn("AbsoluteZeroCharacter", 10, dd => !dd.TargetCard.IsHero)
                       && HasTakenMoreDamageThisTurn("AbsoluteZeroCharacter", 10)
                       && HasHealedMoreHP("AbsoluteZeroCharacter", 10))
                {
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
