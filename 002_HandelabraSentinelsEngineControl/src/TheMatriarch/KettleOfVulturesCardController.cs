/*
 * While in play, at the start of its owner's turn deals 2 projectile damage to the single hero
 * target with the lowest HP.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class KettleOfVulturesCardController : CardController
    {
        public KettleOfVulturesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the lowest-HP hero target on the card, so players can see which target the
            // trigger will hit.
            SpecialStringMaker.ShowHeroTargetWithLowestHP();
        }

        public override void AddTriggers()
        {
            AddDealDamageAtStartOfTurnTrigger(
                turnTaker: TurnTaker,
                damageSource: Card,
                targetCriteria: (Card card) => card.IsHero,
                targetType: TargetType.LowestHP,
                amount: 2,
                damageType: DamageType.Projectile
            );
        }
    }
}
