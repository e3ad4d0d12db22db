/*
 * Deals 1 toxic damage from the team's character to every hero target. Each hero whose character
 * card took more than 0 damage is then chosen in turn to discard one card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class ViperousCloudCardController : CardController
	{
		public ViperousCloudCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Deal each hero target 1 Toxic damage
			List<DealDamageAction> storedResults = new List<DealDamageAction>();
			// storedResults collects the damage actions, and the code below reads it to find who
			// was hurt.
			IEnumerator coroutine = DealDamage(this.CharacterCard, (Card c) => c.IsHero, 1, DamageType.Toxic, storedResults: storedResults);
			if(UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			//remember which heroes were damaged
			if (storedResults.Count() > 0)
			{
				List<HeroTurnTaker> heroDiscards = new List<HeroTurnTaker>();
				// The query is lazy and runs when the criteria test it. Only hits above 0 on hero
				// character cards count, so a hero whose character took no damage discards
				// nothing, even if another of their targets was hurt.
				IEnumerable<TurnTaker> damagedHeroes = from dd in storedResults
														where dd.Amount > 0 && dd.Target.IsHeroCharacterCard
														select dd.Target.Owner;

				//each damaged hero discards a card
				coroutine = SelectTurnTakersAndDoAction(DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && damagedHeroes.Contains(tt) && !heroDiscards.Contains(tt.ToHero())), SelectionType.DiscardCard, (TurnTaker tt) => SelectAndDiscardCard(FindHeroTurnTakerController(tt.ToHero())));
				if(UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
		}
	}
}
