using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
	/// <summary>
	/// Environment card that cannot be damaged; a hero may skip their turn to destroy it.
	/// </summary>
	public class MeteorStormCardController : CardController
	{
        public MeteorStormCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			
        }

        public override void AddTriggers()
		{
            // The predicate accepts every damage action aimed at this card, so no source can damage this card.
            AddImmuneToDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == this.Card);
            AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, SkipTheirTurnToDestroyThisCardResponse, new TriggerType[]
            {
                TriggerType.SkipTurn,
                TriggerType.DestroyCard
            });
        }
	}
}
