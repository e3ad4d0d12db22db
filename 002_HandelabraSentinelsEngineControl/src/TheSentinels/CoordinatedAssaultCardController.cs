/*
 * Lets the team choose one of its own targets in its play area to deal melee damage equal to its
 * number of active character cards plus one. The constructor shows that count to players. Play
 * records the chosen source through a SelectCardDecision list, then passes it with the X function
 * to SelectTargetAndDealDamage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class CoordinatedAssaultCardController : SentinelCardController
	{
        public CoordinatedAssaultCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			List<TurnTaker> turnTakerList = new List<TurnTaker>();
			turnTakerList.Add(TurnTaker);
			//The damage amount is the number of active sentinels + 1
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((c) => c.Owner == TurnTaker &&
			c.IsHeroCharacterCard
			&& c.IsActive, "active hero character"), null, turnTakerList);
		}

		public override IEnumerator Play()
		{
			List<SelectCardDecision> storedResults = new List<SelectCardDecision>();

			// Evaluated when the damage is dealt, and its argument is ignored: with 3 active
			// character cards the hit is 4, with 1 it is 2.
			Func<Card, int?> X = (c) => ActiveHeroCharacterCards.Count() + 1;
			//One target deals X melee damage to a target.
			IEnumerator coroutine = SelectCard(DecisionMaker, SelectionType.CardToDealDamage, new LinqCardCriteria((c) => c.Owner == TurnTaker && c.IsTarget && c.Location == TurnTaker.PlayArea), storedResults, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			SelectCardDecision selectedCard = storedResults.FirstOrDefault();

			// If there was no pick, the list is empty or SelectedCard is null, and no damage is
			// dealt.
			if (selectedCard != null && selectedCard.SelectedCard != null)
			{
				coroutine = SelectTargetAndDealDamage(selectedCard.SelectedCard, X, DamageType.Melee);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
				}
			}
		}
	}
}
