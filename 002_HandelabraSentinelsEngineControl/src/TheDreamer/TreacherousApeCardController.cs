/*
 * Runs a target card that attacks each hero at the start of that hero's turn and, when destroyed,
 * has one equipment card destroyed. The start-of-turn trigger skips heroes who are incapacitated
 * or out of the game; DealDamageToHeroCharacterCardResponse then finds the character card to hit
 * and deals it 2 energy damage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	public class TreacherousApeCardController : CardController
	{
		public TreacherousApeCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
            // At the start of each hero's turn, this card deals that hero's character card 2 energy damage.
            // When this card is destroyed, destroy 1 equipment card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, DealDamageToHeroCharacterCardResponse, TriggerType.DealDamage, (PhaseChangeAction p) => !p.ToPhase.TurnTaker.ToHero().IsIncapacitatedOrOutOfGame);
			
            // DecisionMaker chooses which equipment card is destroyed.
            AddAfterDestroyedAction(d => SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => IsEquipment(c), "equipment", true)));
			
		}

		private IEnumerator DealDamageToHeroCharacterCardResponse(PhaseChangeAction p)
		{
			List<Card> storedCharacter = new List<Card>();
			IEnumerator coroutine;
			// Fills storedCharacter with the character card of the hero whose turn is starting;
			// this call deals no damage itself, and if nothing is stored the attack below is
			// skipped.
			coroutine = FindCharacterCardToTakeDamage(p.ToPhase.TurnTaker, storedCharacter, this.Card, 2, DamageType.Energy);
			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}

			Card card = storedCharacter.FirstOrDefault();
			// This card deals the hero character card 2 energy damage.
			if (card != null)
			{
                // Only the single stored character card is hit, so a hero with several character
                // cards takes this damage once.
                coroutine = DealDamage(base.Card, card, 2, DamageType.Energy, false, false, false, null, null, null);
				if (base.UseUnityCoroutines)
				    yield return base.GameController.StartCoroutine(coroutine);
				else
				{
				    base.GameController.ExhaustCoroutine(coroutine);
				    yield return null;
				}
			}
		}
	}
}
