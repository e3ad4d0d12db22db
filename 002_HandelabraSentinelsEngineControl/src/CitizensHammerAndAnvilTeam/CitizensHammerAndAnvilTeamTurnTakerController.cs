/*
 * Controls a team turn taker that has no single character card. The game starts by putting one
 * position card into play and then the HammerAndShield card, shuffling the deck. The team counts
 * as incapacitated once none of its character targets with game text remain in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.CitizensHammerAndAnvilTeam
{
	public class CitizensHammerAndAnvilTeamTurnTakerController : TurnTakerController
	{
		public CitizensHammerAndAnvilTeamTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
		{

		}

		/// <summary>
		/// Always logs a warning and returns null, so callers get no card from this property and
		/// must look at individual citizen cards.
		/// </summary>
		public override Card CharacterCard
		{
			get
			{
				Log.Warning("There was a request for Citizens Hammer and Anvil character card, which is null.");
				return null;
			}
		}

		public override IEnumerator StartGame()
		{
			//put the position into play first and shuffle the deck, no effects will happen until the citizens are put into play
			IEnumerator play = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsPosition, "position"), 1);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(play);
			}
			else
			{
				GameController.ExhaustCoroutine(play);
				yield return null;
			}

			//then put the other citizen into play
			play = this.PutCardIntoPlay_ShuffleDeck(("HammerAndShield"));
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(play);
			}
			else
			{
				GameController.ExhaustCoroutine(play);
				yield return null;
			}
		}

		/// <summary>
		/// Zero matches means every citizen has been incapacitated, turned into a non-target or has
		/// left play. The citizen card controller reads this after each flip.
		/// </summary>
		public override bool IsIncapacitatedOrOutOfGame
		{
			get
			{
				return (FindCardsWhere(c => c.Owner == this.TurnTaker && c.IsTarget && c.IsInPlayAndHasGameText && c.IsCharacter).Count() == 0);
			}
		}
	}
}
