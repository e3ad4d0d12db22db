/*
 * Lets the player choose a damage type and then makes this hero's character card immune to that
 * type through a status effect.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class NextEvolutionCardController : CardController
	{
		public NextEvolutionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();

			IEnumerator selectType = SelectDamageType(this.HeroTurnTakerController, storedResults, null, null);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(selectType);
			}
			else
			{
				base.GameController.ExhaustCoroutine(selectType);
				yield return null;
			}

			// Reads the first completed type decision from storedResults, which the selection
			// above filled in.
			DamageType selectedType = storedResults.First(d => d.Completed).SelectedDamageType.Value;

			ImmuneToDamageStatusEffect effect = new ImmuneToDamageStatusEffect();
			effect.DamageTypeCriteria.AddType(selectedType);
			// Limited to this character card, so other targets still take damage of the chosen
			// type.
			effect.TargetCriteria.IsSpecificCard = CharacterCard;
			// The immunity ends at the start of this player's next turn, or earlier if the
			// character card is destroyed, whichever happens first.
			effect.UntilStartOfNextTurn(this.TurnTaker);
			effect.CardDestroyedExpiryCriteria.Card = CharacterCard;
			IEnumerator applyE = AddStatusEffect(effect, true);

			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(applyE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(applyE);
				yield return null;
			}

			yield return null;
		}
	}
}
