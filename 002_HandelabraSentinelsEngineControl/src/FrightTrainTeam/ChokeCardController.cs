using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class ChokeCardController : CardController
    {
        public ChokeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of your turn, destroy a hero equipment card.
            AddEndOfTurnTrigger(tt => tt == TurnTaker, p => SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsHero && IsEquipment(c), "hero equipment", true), false), TriggerType.DestroyCard);

            // Knyfe: Reduce damage dealt by hero sources by 1.
            AddReduceDamageTrigger(dd => IsHeroActiveInThisGame("KnyfeCharacter") && dd.DamageSource.IsHero, 1);
        }
    }
}
