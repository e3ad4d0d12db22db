/*
 * When played, the hero's character card deals 2 fire damage to itself and then 3 fire damage to
 * each target that is not a hero. For example, the character card takes 2, and every non-hero
 * target then takes 3.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class ExternalCombustionCardController : CardController
	{
		public ExternalCombustionCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}
		
		public override IEnumerator Play()
		{
			//SELF: 2 fire
			var selfDamageEnumerator = DealDamage(CharacterCard, CharacterCard, 2, DamageType.Fire);
			
			//each non-hero target: 3 fire
			var dealDamageEnumerator = DealDamage(CharacterCard, (Card card) => !card.IsHero, 3, DamageType.Fire);
			
			
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(selfDamageEnumerator);
				yield return GameController.StartCoroutine(dealDamageEnumerator);
			}
			else
			{
				// Without Unity, the self-damage is fully resolved before the area damage starts,
				// in the same order as the Unity branch.
				GameController.ExhaustCoroutine(selfDamageEnumerator);
				GameController.ExhaustCoroutine(dealDamageEnumerator);
				yield return null;
			}
			
			yield break;
		}
	}
}
