/*
 * A construct placed next to an active hero character card that gives the hero owning that card an
 * extra power. The power has that hero character deal 1 target 3 energy damage.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
    public class CosmicWeaponCardController : ConstructCardController
    {
        public CosmicWeaponCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame, "hero character"))
        {
        }

        public override void AddTriggers()
        {
            // Registering as a power contributor is what makes
            // AskIfContributesPowersToCardController get called for other card controllers.
            AddAsPowerContributor();
        }

        public override IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController)
        {
            // Only the controller of the attached card gets the power. Every other controller
            // receives null, which means no extra power.
            if (cardController.Card == GetCardThisCardIsNextTo())
            {
                return new Power[1]
                {
                    new Power(cardController.HeroTurnTakerController,cardController,"This hero deals 1 target 3 energy damage.", SelectTargetAndDealDamage(GetCardThisCardIsNextTo(), 3, DamageType.Energy), 0, null, GetCardSource())
                };
            }
            return null;
        }
    }
}
