using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// Link that can only attach to environment targets; it makes that target weaker against heroes
	/// and stronger against villains.
	/// </summary>
	public class AggressionModulatorCardController : LinkCardController
	{

		public AggressionModulatorCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Protected Link
			// only environment targets can have this card moved next to them
			NextToCriteria = new LinqCardCriteria(delegate (Card c) { return c.IsEnvironment && c.IsTarget; }, "environment targets");
			
			// Show environment targets in play
			SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria(delegate (Card c) { return c.IsEnvironment && c.IsTarget; }, "environment targets"));
			
		}

		public override void AddTriggers()
		{
			// reduce damage dealt to heroes by the target next to this card by 2
			this.AddReduceDamageTrigger((DealDamageAction dd) => GetCardThisCardIsNextTo() != null && dd.DamageSource.IsSameCard(GetCardThisCardIsNextTo()), 2, null, (Card c) => c.IsHero);
			// the target next to this card deals 1 extra damage to villain targets
			this.AddIncreaseDamageTrigger((DealDamageAction dd) => GetCardThisCardIsNextTo() != null && dd.DamageSource.IsSameCard(GetCardThisCardIsNextTo()) && IsVillain(dd.Target), 1);
			base.AddTriggers();
		}


	}
}
