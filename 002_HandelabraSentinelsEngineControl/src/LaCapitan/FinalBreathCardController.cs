/*
 * At the end of its owner's turn, this card deals 3 toxic damage to the hero target with the
 * lowest HP, and it adds 1 to any damage it deals to a target with 10 HP or fewer.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class FinalBreathCardController : CardController
    {

        public FinalBreathCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // With this, a hero target at 10 HP takes 4 from the end-of-turn hit, while one at 11
            // HP takes 3.
            base.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.Card) && dd.Target.HitPoints <= 10, 1, null, null);

            base.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.Card, (Card c) => c.IsHero, TargetType.LowestHP, 3, DamageType.Toxic, false, false, 1, 1, null, null);
        }
    }
}
