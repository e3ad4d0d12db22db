using System;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// Tiny-form character card whose power plays links from hand and then pulls links back to hand
	/// from play or the trash.
	/// </summary>
	public class SkyScraperTinyCharacterCardController : HeroCharacterCardController
	{

		public SkyScraperTinyCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			// show links in hand, in play and in the trash
			LinqCardCriteria isLink = new LinqCardCriteria(delegate (Card c) { return c.IsLink; }, "link");
			
			// Lists links in hand, in play and in this hero's trash, the three places the power
			// moves them between.
			base.SpecialStringMaker.ShowListOfCardsAtLocation(this.HeroTurnTaker.Hand, isLink);
			base.SpecialStringMaker.ShowListOfCardsInPlay(isLink);
			base.SpecialStringMaker.ShowListOfCardsAtLocation(this.TurnTaker.Trash, isLink);
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// power for switching cards between play & trash, in either order
			LinqCardCriteria isLink = new LinqCardCriteria(delegate (Card c) { return c.IsLink; }, "link");
			// The first optional play of a link from hand.
			IEnumerator coroutine = this.SelectAndPlayCardFromHand(this.DecisionMaker, true, null, isLink);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// The second play is offered only while this card is still active and a link is left
			// in hand, so a link play that changes form or removes this card stops the rest.
			if (this.Card.IsInPlayAndHasGameText && FindCardsWhere(delegate (Card c)
			{
				return c.IsLink && c.Location == HeroTurnTaker.Hand;
			}, false).Count<Card>() > 0)
			{
				coroutine = this.SelectAndPlayCardFromHand(this.DecisionMaker, true, null, isLink);
				if (UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}

			// find links in play and in trash for searching
			if (this.Card.IsInPlayAndHasGameText)
			{
				IEnumerable<Card> linksInPlay = 
					this.FindCardsWhere(
						delegate (Card c){ return c.IsLink && c.IsInPlayAndHasGameText; }, false);

				IEnumerable<Card> linksInTrash =
					this.FindCardsWhere(
						delegate (Card c) { return c.IsLink && c.Location == TurnTaker.Trash; }, false);

				// Null means nothing to retrieve or the choice was declined; true means move a
				// link from play, false means move from the trash.
				bool? selectedInPlayOrTrash = null;

				// Stays false when only one pile has links, so the trash retrieval then runs with
				// the other mode flag set.
				bool madeAChoice = false;

				// if there are no cards available, stop
				if (linksInPlay.Count<Card>() == 0 && linksInTrash.Count<Card>() == 0)
				{
					// No link anywhere: only a message is shown and nothing moves.
					coroutine = this.SendMessage("There are no link cards in play or in Sky-Scraper's trash.", Priority.Medium , null, true);
					if (UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
				// if there are only links in play, only allow you to pick those
				else if (linksInPlay.Count<Card>() > 0 && linksInTrash.Count<Card>() == 0)
				{
					// Only one pile has links, so it is chosen without asking.
					selectedInPlayOrTrash = true;
				}
				// if there are only links in the trash, only allow you to pick those
				else if (linksInPlay.Count<Card>() == 0 && linksInTrash.Count<Card>() > 0)
				{
					selectedInPlayOrTrash = false;
				}
				else
				{ 
					// let me choose if there are some cards available in both
					List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
					// 2 possible locations
					coroutine = this.SelectLocation(this.DecisionMaker, new LocationChoice[] { new LocationChoice(TurnTaker.PlayArea), new LocationChoice(TurnTaker.Trash) }, SelectionType.MoveCard, storedResults, true);
					
					if (UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}

					// if i actually chose a pile
					if (storedResults != null)
					{
						// Only a completed decision counts; an incomplete one leaves the choice
						// empty.
						SelectLocationDecision locationResult = (from d in storedResults where d.Completed select d).FirstOrDefault<SelectLocationDecision>();
						// if it completed and a location was chosen
						if (locationResult != null && locationResult.SelectedLocation.Location != null)
						{
							// store what is selected
							selectedInPlayOrTrash = locationResult.SelectedLocation.Location.IsPlayArea;
							madeAChoice = true;
						}
					}
				}

				// if something was selected
				if (selectedInPlayOrTrash.HasValue)
				{
					// if you chose to move a card from play to your hand
					if (selectedInPlayOrTrash.Value)
					{
						List<SelectCardDecision> storedResultsCard = new List<SelectCardDecision>();
						// select a link card in play to move
						coroutine = this.SelectCard(this.DecisionMaker, SelectionType.MoveCardToHand, new LinqCardCriteria(delegate (Card c) { return c.IsInPlayAndHasGameText && c.IsLink; }, "link cards in play", false, false), storedResultsCard, true);
						if (UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}

						Card moveSelected = this.GetSelectedCard(storedResultsCard);
						if (moveSelected != null)
						{
							coroutine = this.MoveCard(moveSelected, this.HeroTurnTaker.Hand);
							if (UseUnityCoroutines)
							{
								yield return this.GameController.StartCoroutine(coroutine);
							}
							else
							{
								this.GameController.ExhaustCoroutine(coroutine);
								yield return null;
							}
						}
					}
					else // if you chose to move a card from trash to your hand
					{
						// then, select 2 links in the trash to move to your hand
						coroutine = this.SelectCardsFromLocationAndMoveThem(this.DecisionMaker, TurnTaker.Trash, 2, 2, new LinqCardCriteria(delegate (Card c) { return c.IsLink; }, "link"),
							new MoveCardDestination[] {new MoveCardDestination(HeroTurnTaker.Hand)}, false, true, false, !madeAChoice);
						if (UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
				}


			}



			yield break;
		}

		/// <summary>
		/// Incapacitated abilities are indexed from 0, matching the card text numbered from 1.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			IEnumerator coroutine;
			switch (index)
			{
				case 0:
					// 1: One hero may use a power
					coroutine = this.SelectHeroToUsePower(this.DecisionMaker, false, true, false, null, null, true, true);
					if (UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					break;
				case 1:
					// 2: Destroy an ongoing
					coroutine = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria(delegate (Card c) { return c.IsOngoing; }, "ongoing", true, false));
					if (UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					break;
				case 2:
					// 3: Destroy a target with 1 HP 
					coroutine = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria(delegate (Card c) { return c.IsTarget && c.HitPoints == 1; }, "targets with 1 HP", false));
					if (UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					break;
			}

			yield break;
		}
	}
}
