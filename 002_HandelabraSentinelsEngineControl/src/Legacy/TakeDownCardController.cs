using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class TakeDownCardController : CardController
	{
		public TakeDownCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows the villain target with the highest HP on the card so players can see who will
			// deal the end-of-turn damage.
			SpecialStringMaker.ShowVillainTargetWithHighestHP(1, 1);
		}

		public override void AddTriggers()
		{
			//While in play, villain targets cannot play cards.
			CannotPlayCards((TurnTakerController ttc) => IsVillain(ttc.TurnTaker), (Card c) => IsVillain(c));

			//At the end of your turn, the villain target with the highest HP deals the {LegacyCharacter} 2 energy damage.
			//If there is a tie for highest HP, that target chooses which one deals the damage.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ReceiveDamageResponse, TriggerType.DealDamage);

			//At the start of your turn, destroy this card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard);
		}

		/// <summary>
		/// Finds the highest-HP villain target, letting the engine break ties, then deals 2 energy
		/// damage from it to the character card.
		/// </summary>
		public IEnumerator ReceiveDamageResponse(PhaseChangeAction action)
		{
			List<Card> storedResults = new List<Card>();
			// This action is only a preview passed to the tie-break so the choice can weigh the
			// damage; the real damage is dealt separately below.
			DealDamageAction dealDamageAction = new DealDamageAction(GameController, null, CharacterCard, 2, DamageType.Energy);
			IEnumerator highestE = GameController.FindTargetWithHighestHitPoints(1, (Card card) => IsVillain(card), storedResults, dealDamageAction, null, false, false, null, GetCardSource());
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(highestE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(highestE);
				yield return null;
			}

			// With no villain target in play the list stays empty and no damage is dealt.
			Card villainTarget = storedResults.FirstOrDefault();
			if (villainTarget != null)
			{
				IEnumerator damageE = DealDamage(villainTarget, CharacterCard, 2, DamageType.Energy);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(damageE);
				}
				else
				{
					base.GameController.ExhaustCoroutine(damageE);
					yield return null;
				}
			}

			yield break;
		}
	}
}
