/*
 * Defines the hero's character card: a power dealing 2 energy damage from this card to a chosen
 * target, and three incapacitated abilities chosen by index. Each action is built as a coroutine,
 * then either started through Unity or run to completion at once, depending on UseUnityCoroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
	public class KnyfeCharacterCardController : HeroCharacterCardController
	{
		public KnyfeCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Index 0 has one hero use a power, index 1 has one hero play a card, and index 2
			// destroys an ongoing card; any other index does nothing.
			switch (index)
			{
				case 0:
					{
						IEnumerator coroutine = base.SelectHeroToUsePower(base.DecisionMaker, false, true, false, null, null, true, true);
						if (base.UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
					break;
				case 1:
					{
						IEnumerator coroutine = base.SelectHeroToPlayCard(base.DecisionMaker, false, true, false, null, null, null, false, true);
						if (base.UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
					break;
				case 2:
					{
						// The criteria admit only cards whose IsOngoing is true; the label is the
						// text shown for the choice.
						IEnumerator coroutine = base.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), false);
						if (base.UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
					break;
			}
			yield break;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// The damage source is this controller's own card.
			IEnumerator coroutine = base.SelectTargetAndDealDamage(this.Card, 2, DamageType.Energy);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
