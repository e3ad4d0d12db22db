/*
 * A construct that goes next to any target that is not incapacitated or out of the game. Whenever
 * the construct takes damage, that target regains 2 HP. A helper trigger handles the neighbour
 * leaving play.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class VitalityConduitCardController : ConstructCardController
	{
		public VitalityConduitCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new LinqCardCriteria(c => c.IsTarget && !c.IsIncapacitatedOrOutOfGame, "targets", false))
		{
		}

		public override void AddTriggers()
		{
			//Whenever this card is dealt damage, the target it is next to regains 2 HP.
			AddTrigger<DealDamageAction>(dd => dd.DidDealDamage && dd.Target == Card && GetCardThisCardIsNextTo() != null && GetCardThisCardIsNextTo().IsTarget, (DealDamageAction dd) => GainHP(GetCardThisCardIsNextTo(), 2), TriggerType.GainHP, TriggerTiming.After);
			AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(true);
		}
	}
}
