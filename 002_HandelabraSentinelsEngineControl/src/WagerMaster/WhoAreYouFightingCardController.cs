/*
 * On play, each player draws a card, and then GainHP is called with a criteria that accepts any
 * card and an amount of 2. A trigger runs before a game-over action: when the heroes would win and
 * the character card has 0 or fewer HP, it replaces the result with an alternate defeat. The
 * constructor displays that rule as a special string.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
	public class WhoAreYouFightingCardController : CardController
	{
		public WhoAreYouFightingCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			SpecialStringMaker.ShowSpecialString(() => "If Wager Master is reduced to 0 or fewer HP, the heroes lose the game.");
		}

		public override IEnumerator Play()
		{
			IEnumerator coroutine;
			coroutine = EachPlayerDrawsACard();
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			coroutine = GainHP(DecisionMaker, (Card c) => true, 2);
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

		public override void AddTriggers()
		{
			// The trigger only matches a victory while the HP is not above 0. With HP at 0, !(0 >
			// 0) is true, so GameOver is called with AlternateDefeat before the victory resolves.
			AddTrigger((GameOverAction go) => go.ResultIsVictory && !(CharacterCard.HitPoints.Value > 0),
						(GameOverAction dd) => GameOver(EndingResult.AlternateDefeat, CharacterCard.Title + " has 0 or fewer HP. " + Card.Title + " causes the heroes to lose the game instead of win!", true, null),
						TriggerType.GameOver, TriggerTiming.Before);
		}
	}
}
