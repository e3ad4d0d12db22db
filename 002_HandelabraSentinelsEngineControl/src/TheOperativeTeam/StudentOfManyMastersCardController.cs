/*
 * Plays in one of two ways, depending on whether the card identified as IaidoPractitioner is in
 * play and not under another card. If it is, the character deals 1 melee damage to each of the
 * three highest-HP hero targets. If it is not, that card is played from the deck or the trash, and
 * the trash is then shuffled into the deck.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class StudentOfManyMastersCardController : CardController
	{
		//===============================================================================================================
		// Constants
		//===============================================================================================================
		#region Constants
		private string IAIDO_PRACTITIONER_IDENTIFIER = "IaidoPractitioner";
		#endregion Constants

		//===============================================================================================================
		// Methods
		//===============================================================================================================
		#region Methods
		public StudentOfManyMastersCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// The check uses the identifier string, so any card with that identifier satisfies it.
		/// </summary>
		public override IEnumerator Play()
		{
			// If Iaido Practitioner is out on the battlefield..
			if (this.GameController.IsCardInPlayAndNotUnderCard(IAIDO_PRACTITIONER_IDENTIFIER))
			{
				//3 targets 1 Melee: highest HP
				IEnumerator coroutine = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 1, DamageType.Melee, false, false, null, 3);
				if (UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			else
			{
				//Else play Iaido Practioner from deck or trash, shuffle trash into deck
				IEnumerator playIaido = this.PlayCardFromLocations(new Location[] { this.TurnTaker.Deck, this.TurnTaker.Trash },
				IAIDO_PRACTITIONER_IDENTIFIER, true, null, false, true, false);

				// Run only after playIaido completes in both branches below, so the trash is
				// searched for the card before it is shuffled back into the deck.
				IEnumerator shuffleDeck = this.ShuffleTrashIntoDeck(this.TurnTaker);
				if (UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(playIaido);
					yield return this.GameController.StartCoroutine(shuffleDeck);
				}
				else
				{
					// Without Unity coroutines, both steps are exhausted in the same order before
					// the single yield.
					this.GameController.ExhaustCoroutine(playIaido);
					this.GameController.ExhaustCoroutine(shuffleDeck);
					yield return null;
				}
			}
		}
		#endregion Methods
	}
}
