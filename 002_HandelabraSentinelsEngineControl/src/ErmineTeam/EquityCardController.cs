using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class EquityCardController : CardController
    {
        public EquityCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(2);
        }

        public override void AddTriggers()
        {
            // At the end of your turn, deal the hero target with the second highest HP 2 melee damage.
            AddEndOfTurnTrigger(tt => tt == TurnTaker,
                (p) => DealDamageToHighestHP(Card, 2, c => c.IsHero, 2, DamageType.Melee), TriggerType.DealDamage);

            // Only damage this card deals is increased, so with The Naturalist active the
            // end-of-turn hit becomes 4.
            AddIncreaseDamageTrigger(dd => IsHeroActiveInThisGame("TheNaturalistCharacter") && dd.DamageSource.IsSameCard(this.Card), 2);
        }
    }
}
