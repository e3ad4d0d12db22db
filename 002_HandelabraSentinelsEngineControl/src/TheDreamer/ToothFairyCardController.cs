using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	/// <summary>
	/// Forces every player to discard, then punishes heroes left with empty hands.
	/// </summary>
	public class ToothFairyCardController : CardController
	{
		public ToothFairyCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
            //At the end of your turn, each player must discard a card.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DiscardAndDamageResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DealDamage });
		}
		private IEnumerator DiscardAndDamageResponse(PhaseChangeAction a)
		{
			//then this card deals each hero with no cards in hand X toxic damage, where X = H - 1
			IEnumerator coroutine;
			// The discard must finish before hands are checked, or heroes emptied by it would
			// escape the damage.
			coroutine = EachPlayerDiscardsCards(1, 1);
			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}
			
			// Set of hero turn taker controllers with no cards in their hand.
			var httcs = FindActiveHeroTurnTakerControllers().Where(httc => !httc.HasCardsInHand);
			
			// Collects one chosen character card per hero, which matters for heroes with several
			// character cards.
			List<Card> heroCards = new List<Card>();
			
			foreach(var httc in httcs)
			{
                coroutine = FindCharacterCardToTakeDamage(httc.TurnTaker, heroCards, this.Card, this.H - 1, DamageType.Toxic);
				if (base.UseUnityCoroutines)
				    yield return base.GameController.StartCoroutine(coroutine);
				else
				{
				    base.GameController.ExhaustCoroutine(coroutine);
				    yield return null;
				}
			}
			
			// H - 1 scales with hero count: with 4 heroes each chosen card takes 3. A single
			// DealDamage call hits every collected card.
			coroutine = DealDamage(base.Card, c => heroCards.Contains(c), this.H - 1, DamageType.Toxic);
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
