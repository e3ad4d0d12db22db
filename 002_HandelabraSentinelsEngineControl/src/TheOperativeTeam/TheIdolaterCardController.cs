/*
 * Makes its card take 3 less damage and cancels every HP gain by a hero. While FanaticCharacter is
 * active, it also redirects damage that card deals onto this card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class TheIdolaterCardController : CardController
	{
		public TheIdolaterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// The heal cancel runs at Before timing, so the hero's HP never changes. The redirect
		/// lambda returns this card every time it fires.
		/// </summary>
		public override void AddTriggers()
		{
			//Reduce Damage
			AddReduceDamageTrigger(c => c == Card, 3);

			//Heroes cant heal
			this.AddTrigger((GainHPAction g) => g.HpGainer.IsHero, (GainHPAction g) => this.CancelAction(g, true), TriggerType.CancelAction, TriggerTiming.Before);

			//Redirect damage dealt by Fanatic to this card
			AddRedirectDamageTrigger((DealDamageAction dd) => IsHeroActiveInThisGame("FanaticCharacter") && dd.DamageSource.IsSameCard(FindCard("FanaticCharacter")), () => Card, false);
		}

	}
}
