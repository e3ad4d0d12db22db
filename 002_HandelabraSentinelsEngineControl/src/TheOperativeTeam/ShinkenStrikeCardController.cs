/*
 * When played, the team's character card deals 3 melee damage to the hero target with the lowest
 * HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class ShinkenStrikeCardController : CardController
	{
		public ShinkenStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// The damage source is the character rather than this card, so effects that watch damage
		/// from the character apply here too.
		/// </summary>
		public override IEnumerator Play()
		{
			// 1 target 3 Melee: lowest HP
			IEnumerator coroutine = DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 3, DamageType.Melee);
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
