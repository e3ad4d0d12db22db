/*
 * At the end of its owner's turn, the villain character card deals 3 melee damage to the hero with
 * the highest HP. This card also gets damage reduced by 1. The constructor shows which hero is
 * currently highest.
 */
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class CondemnationCardController : CardController
    {
        public CondemnationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(numberOfTargets: 1, ranking: 1);
        }

        public override void AddTriggers()
        {
            AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.CharacterCard, (Card card) => card.IsHero, TargetType.HighestHP, 3, DamageType.Melee);
            AddReduceDamageTrigger((Card c) => c == Card, 1);
        }
    }
}
