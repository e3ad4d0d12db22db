using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller.TheFinalWasteland;

namespace Handelabra.Sentinels.Engine.Controller.TheFinalWasteland
{
	/// <summary>
	/// Hits the two lowest-HP non-environment targets with H - 1 fire damage; for example, 4 heroes
	/// gives 3 damage each.
	/// </summary>
	public class NewJerseyDevilCardController : CardController
	{
		public NewJerseyDevilCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 2);
		}
		public override void AddTriggers()
		{
            //At the end of the environment turn, this card deals the 2 non-environment targets with the lowest HP
            //H - 1 fire damage.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.DealDamageToLowestHP(base.Card, 1, (Card c) => !c.IsEnvironment, this.H - 1, DamageType.Fire, false, false, null, 2, null, null), TriggerType.DealDamage);
		}
	}
}
