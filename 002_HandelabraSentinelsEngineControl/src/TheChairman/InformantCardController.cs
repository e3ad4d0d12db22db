/*
 * Plays the top card of the villain deck after a hero card enters play through a hero turn taker
 * controller. Play itself does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class InformantCardController : CardController
    {
        public InformantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator Play()
		{
			yield return null;
		}

		/// <summary>
		/// The null check on TurnTakerController comes before IsHero so it cannot be dereferenced
		/// when null, and cards entering through IsPutIntoPlay are excluded.
		/// </summary>
		public override void AddTriggers()
		{
			//When a hero card enters play, play the top card of the villain deck.
			AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => p.TurnTakerController != null && p.TurnTakerController.IsHero && p.CardEnteringPlay.IsHero && !p.IsPutIntoPlay, PlayTheTopCardOfTheVillainDeckResponse, TriggerType.PlayCard, TriggerTiming.After);
		}
	}
}
