/*
 * While in play, makes every hero target except this character card immune to damage, and destroys
 * itself at the start of this player's turn. Playing it deals 3 melee damage to this character
 * card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class HeroicInterceptionCardController : CardController
	{
		public HeroicInterceptionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// Other hero targets are immune to damage.
			AddImmuneToDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target.IsHero && dealDamage.Target != CharacterCard);
			// At the start of your turn, destroy this card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard);
		}

		public override IEnumerator Play()
		{
			// Source and target are both this character card, which the immunity trigger excludes,
			// so that trigger does not prevent this damage.
			IEnumerator dealDamageE = DealDamage(CharacterCard, CharacterCard, 3, DamageType.Melee);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			yield return null;
		}
	}
}
