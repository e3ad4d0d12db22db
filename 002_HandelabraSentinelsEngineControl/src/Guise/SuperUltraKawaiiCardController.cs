/*
 * Guise ongoing card that, at the end of each hero's turn, lets Guise play a card from hand if he
 * holds more than H cards. It also shows a status string built on that same H threshold, so the
 * player can see whether the trigger will fire.
 */
using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	public class SuperUltraKawaiiCardController : GuiseOngoingCardController
	{
		public SuperUltraKawaiiCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// The hand-size string is only set up when the card has a turn taker. The hero is
			// looked up once here, and its hand count is read fresh each time the string is shown.
			if (this.TurnTaker != null)
			{
				HeroTurnTaker hero = TurnTaker.ToHero();
				Func<string> showNumberOfCardsInHand = delegate()
				{
					string result;
					// The tiers match the trigger's "more than H" test. With H = 3, a hand of 3 or
					// fewer gets the recharge line, exactly 4 gets the porridge line, and 5 or
					// more gets the count line.
					if (hero.NumberOfCardsInHand <= H)
					{
						result = "Not enough cards in hand.. must.. recharge.. happiness!";
					}
					else if (hero.NumberOfCardsInHand == H + 1)
					{
						result = "The porridge is juuuuust right. Make it count!";
					}
					else
					{
						result = string.Format("Wow, {0} cards in hand!? My power level is over 9000!!", hero.NumberOfCardsInHand);
					}

					return result;
				};

				base.SpecialStringMaker.ShowSpecialString(showNumberOfCardsInHand, null, null);
			}
		}

		#region overrides

		public override void AddTriggers()
		{
			//At the end of each hero's turn, if more than (H) cards are in {Guise}'s hand, he may play a card.
			AddEndOfTurnTrigger((TurnTaker tt) => tt.IsHero, (PhaseChangeAction p) => SelectAndPlayCardFromHand(DecisionMaker, true, null, null, false, false, true), TriggerType.PlayCard, (PhaseChangeAction p) => HeroTurnTaker.NumberOfCardsInHand > H);

			base.AddTriggers();
		}

		#endregion overrides
	}
}
