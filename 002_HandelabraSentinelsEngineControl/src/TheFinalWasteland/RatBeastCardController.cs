using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheFinalWasteland
{
	/// <summary>
	/// Rank 2 picks the non-environment target with the second-highest HP; with H = 5 it takes 4
	/// melee damage.
	/// </summary>
	public class RatBeastCardController : CardController
	{
		public RatBeastCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
		}
		public override void AddTriggers()
		{
			//At the end of the environment turn, this card deals the non-environment target with the second highest HP
			//H - 1 melee damage.
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.DealDamageToHighestHP(base.Card, 2, (Card c) => !c.IsEnvironment, this.H - 1, DamageType.Melee, false, false, null, 1, null, null, false), TriggerType.DealDamage);
		}
	}
}
