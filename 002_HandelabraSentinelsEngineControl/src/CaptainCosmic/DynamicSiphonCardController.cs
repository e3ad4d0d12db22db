/*
 * A construct that sits next to an active hero character card and lets that hero use a power each
 * time the construct actually takes damage. The trigger checks the neighbour before firing. The
 * response finds the owning hero's controller and offers one power through a filter that narrows
 * which character-card powers count.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class DynamicSiphonCardController : ConstructCardController
	{
		public DynamicSiphonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new LinqCardCriteria(c => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame, "hero character"))
		{
		}

		public override void AddTriggers()
		{
			//Whenever this card is dealt damage, the hero it is next to may use a power.
			AddTrigger<DealDamageAction>(dd => dd.DidDealDamage && dd.Target == Card && GetCardThisCardIsNextTo() != null && (GetCardThisCardIsNextTo().HasPowers || (GetCardThisCardIsNextTo().Owner.IsHero && !GetCardThisCardIsNextTo().Owner.ToHero().IsIncapacitatedOrOutOfGame)), UsePowerResponse, TriggerType.UsePower, TriggerTiming.After, requireActionSuccess:true);

		}

		private IEnumerator UsePowerResponse(DealDamageAction dd)
		{
			Card nextToHero = GetCardThisCardIsNextTo();
			TurnTaker nextToHeroTurnTaker = nextToHero.Owner;
			// httc stays null when the neighbour's owner is not a hero, and it is passed on to
			// SelectAndUsePower as it is.
			HeroTurnTakerController httc = null;
			if (nextToHeroTurnTaker.IsHero)
			{
				httc = FindHeroTurnTakerController(nextToHeroTurnTaker.ToHero());
			}

			IEnumerator usePowerCoroutine = SelectAndUsePower(httc, true, delegate(Power p)
			{
				// Powers on non-character cards always pass. A character-card power passes only if
				// its card is the neighbour or shares the neighbour's non-null SharedIdentifier,
				// and the power is innate or contributed by a card source.
				return p.CardController != null && (!p.CardController.Card.IsHeroCharacterCard || ((p.CardController.Card == nextToHero || (nextToHero.SharedIdentifier != null && nextToHero.SharedIdentifier == p.CardController.Card.SharedIdentifier)) && (p.IsInnatePower || p.IsContributionFromCardSource)));
			}, null, true, false, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(usePowerCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(usePowerCoroutine);
			}
			yield break;
		}
	}
}
