/*
 * Base for promo unlock controllers whose unlock can happen in a game only after a prerequisite
 * promo is unlocked or a flag is set; subclasses pass their identifiers to the base.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine
{
	public abstract class PrimeWardensPromoCardUnlockController : PromoCardUnlockController
	{
        public PrimeWardensPromoCardUnlockController(GameController gameController, string turnTakerIdentifier, string promoIdentifier)
            : base(gameController, turnTakerIdentifier, promoIdentifier)
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            // Because of the short-circuit, the flag is read only when the promo check returns
            // false.
            return
                GameController.HasPromoCardAlreadyBeenUnlocked("PrimeWardensArgentAdeptCharacter") ||
                HasFlagBeenSetToTrue("PWAAUnlocked");
		}
	}
}
