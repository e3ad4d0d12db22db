/*
 * The card takes 1 extra radiant damage and, at the end of its owner's turn, deals the lowest-HP
 * non-vampire target 3 infernal damage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class DameKatarinaCardController : CardController
	{
        public DameKatarinaCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Displays which non-vampire in play currently has the lowest HP, matching the target
            // the end-of-turn damage picks.
            SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => !c.IsVampire && c.IsInPlay, "non-vampire", true, false, "target", "targets"));
        }

		public override void AddTriggers()
		{            
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.Target == Card, 1);
			// Only one target is chosen, by lowest HP among non-vampires.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageToLowestHP(Card, 1, (Card c) => !c.IsVampire, 3, DamageType.Infernal), TriggerType.DealDamage);
		}
	}
}
