/*
 * While in play, at the start of its owner's turn deals 2 projectile damage to the single hero
 * target with the highest HP.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class BuildingOfRooksCardController : CardController
    {
        public BuildingOfRooksCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows one highest-HP hero target on the card, matching the single target the trigger
            // hits.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(numberOfTargets: 1);
        }

        public override void AddTriggers()
        {
            AddDealDamageAtStartOfTurnTrigger(
                turnTaker: TurnTaker,
                damageSource: Card,
                targetCriteria: (Card card) => card.IsHero,
                targetType: TargetType.HighestHP,
                amount: 2,
                damageType: DamageType.Projectile
            );
        }
    }
}
