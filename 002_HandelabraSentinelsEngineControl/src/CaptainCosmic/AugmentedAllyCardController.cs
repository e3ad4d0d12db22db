/*
 * Attaches a construct to an active hero character card. At the start of the turn of that card's
 * owner, the owner may discard a card, and only a discard that actually happened leads to choosing
 * a power to use. The trigger and the response both find the owner through
 * GetCardThisCardIsNextTo, so they follow whichever card the construct is next to at that time.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class AugmentedAllyCardController : ConstructCardController
	{
		public AugmentedAllyCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController, new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame, "hero character"))
		{
		}

		public override void AddTriggers()
		{
			AddStartOfTurnTrigger((TurnTaker tt) => tt == GetCardThisCardIsNextTo().Owner, DiscardToUsePowerResponse, new TriggerType[2]
			{
				TriggerType.DiscardCard,
				TriggerType.UsePower
			});
		}

		private IEnumerator DiscardToUsePowerResponse(PhaseChangeAction p)
		{
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			TurnTaker hero = GetCardThisCardIsNextTo().Owner;
			// The hero's turn taker controller is needed for both the discard and the power
			// choice, so an owner that is not a hero makes the response do nothing.
			if (hero != null && hero.IsHero)
			{
				HeroTurnTakerController httc = FindHeroTurnTakerController(hero.ToHero());
				var coroutine = SelectAndDiscardCard(httc, optional: true, null, storedResults);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// SelectAndDiscardCard fills storedResults, so declining the optional discard
				// leaves no result here and the power step is skipped.
				if (DidDiscardCards(storedResults))
				{
					coroutine = SelectAndUsePower(httc, true, null, null, false, false, true);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
			yield break;
		}
	}
}
