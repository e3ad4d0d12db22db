/*
 * While in play, at the start of its owner's turn deals 1 projectile damage to each hero target
 * with no HP-based narrowing. The source is this card, not the villain character.
 */
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class ClatteringOfJackdawsCardController : CardController
    {
        public ClatteringOfJackdawsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddDealDamageAtStartOfTurnTrigger(
                turnTaker: TurnTaker,
                damageSource: Card,
                targetCriteria: (Card card) => card.IsHero,
                targetType: TargetType.All,
                amount: 1,
                damageType: DamageType.Projectile
            );
        }
    }
}
