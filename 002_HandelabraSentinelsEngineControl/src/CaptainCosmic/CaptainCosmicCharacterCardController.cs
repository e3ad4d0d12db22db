/*
 * Controller for the hero's character card. Its single power reveals a card from the hero's deck,
 * which is then either played or moved to hand. While the hero is incapacitated, it offers three
 * abilities chosen by index. The card's status text shows how many constructs are in play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class CaptainCosmicCharacterCardController : HeroCharacterCardController
	{
		public CaptainCosmicCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsConstruct, "construct"));
		}

		public override IEnumerator UsePower(int index = 0)
		{
			var coroutine = RevealCard_PlayItOrMoveItToHand(this.HeroTurnTaker, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Index 0 lets a chosen hero play a card and 1 lets a chosen hero use a power. Index 2
			// adds a damage reduction of 1. Any other index matches no case and does nothing.
			switch (index)
			{
				case 0:
					{
						// DecisionMaker makes the choice of hero. The remaining flags are passed
						// straight to the engine helper.
						var coroutine = SelectHeroToPlayCard(DecisionMaker, false, true, false, null, null, null, false, true);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}
				case 1:
					{
						var coroutine = SelectHeroToUsePower(DecisionMaker, false, true, false, null, null, true, true);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}
				case 2:
					{
						// The status effect is built with an amount of 1 and gets no further
						// criteria here.
						var statusEffect = new ReduceDamageStatusEffect(1);
						// The reduction lasts until the start of this turn taker's next turn,
						// which is counted even while the hero is incapacitated.
						statusEffect.UntilStartOfNextTurn(TurnTaker);
						var coroutine = AddStatusEffect(statusEffect, true);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(coroutine);
						}
						else
						{
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						break;
					}
			}
		}
	}
}
