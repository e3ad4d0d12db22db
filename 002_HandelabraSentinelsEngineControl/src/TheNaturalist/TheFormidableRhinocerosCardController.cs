/*
 * Rhinoceros form: while it is in play, damage dealt to the hero's character card is reduced by 1.
 * Its power draws 2 cards for the hero.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class TheFormidableRhinocerosCardController : FormCardController
	{
		public TheFormidableRhinocerosCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController, RHINOCEROS)
		{

		}

		public override void AddTriggers()
		{
			// Covers only the character card; for example, 3 damage to it becomes 2, while other
			// cards get no reduction from this trigger.
			AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);
		}

		public override IEnumerator UsePower(int index = 0)
		{
			IEnumerator coroutine = DrawCards(DecisionMaker, 2);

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
	}
}
