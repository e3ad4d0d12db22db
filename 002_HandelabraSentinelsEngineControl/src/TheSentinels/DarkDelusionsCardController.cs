/*
 * Has Writhe and TheIdealist each deal damage if they are active. Writhe deals 2 infernal damage
 * to every villain target, then TheIdealist deals 3 psychic damage to one chosen target. If
 * neither is active, the card only posts a message. The constructor shows both activity states.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class DarkDelusionsCardController : SentinelCardController
	{
        public DarkDelusionsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowIfElseSpecialString(() => Writhe.IsActive, () => Writhe.Title + " is active.", () => Writhe.Title + " is not active.");
			SpecialStringMaker.ShowIfElseSpecialString(() => TheIdealist.IsActive, () => TheIdealist.Title + " is active.", () => TheIdealist.Title + " is not active.");
		}

        public override IEnumerator Play()
		{
			
			// The card fizzles only when both are inactive; one active card is enough to reach the
			// else branch.
			if(!Writhe.IsActive && !TheIdealist.IsActive)
			{
				//If only one is active that one deals damage.

				IEnumerator coroutine = SendMessage("Neither " + Writhe.Title + " nor " + TheIdealist.Title + " are active, so no damage will be dealt.", Priority.High, showCardSource: true);

				if(UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
				}
			}
			else
			{
				// The two checks are independent and run in order, so with both active, Writhe's
				// damage resolves first. TheIdealist's state is read again only after that damage
				// has resolved.
				if (Writhe.IsActive)
				{

					//Writhe - 2 Infernal damage to each villain target.

					IEnumerator coroutine = DealDamage(Writhe, (Card c) => IsVillain(c), 2, DamageType.Infernal);

					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
				}

				if (TheIdealist.IsActive)
				{
					//The Idealist - 3 Psychic damage to one target.
					IEnumerator coroutine = SelectTargetAndDealDamage(TheIdealist, 3, DamageType.Psychic);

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
}
