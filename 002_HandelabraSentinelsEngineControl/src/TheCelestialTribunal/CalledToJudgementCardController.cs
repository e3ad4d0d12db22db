/*
 * When played, brings the Representative of Earth into play from deck or trash if needed. It then
 * lets a chosen active hero use a power of the card next to it. Finally it moves itself to the
 * trash and shuffles that trash into the deck. While the power runs, _representative and
 * _powerUser are set, and the three Ask overrides use them to redirect that card's own card and
 * turn taker controller to the chosen hero. The same fields attach this card to its card sources.
 * UsePowerResponse clears the fields afterward, so the replacements hold only during that use.
 */
using System;
using System.Linq;
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	public class CalledToJudgementCardController : CardController
	{
		/// <summary>
		/// Top card of the Representative of Earth's next-to location, whose power is lent; it is
		/// null outside UsePowerResponse.
		/// </summary>
		private Card _representative;
		private Card _powerUser;
		/// <summary>
		/// Maps each power in use to the CardSource attached in PrepareToUsePower, so
		/// FinishUsingPower removes that same instance.
		/// </summary>
		private Dictionary<Power, CardSource> _cardSources;

		public CalledToJudgementCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			this._representative = null;
			this._powerUser = null;
			this._cardSources = null;
			// These three registrations match the AskIfCardIsReplaced,
			// AskIfTurnTakerControllerIsReplaced and AskIfCardSourceIsReplaced overrides below.
			this.AddThisCardControllerToList(CardControllerListType.ReplacesCards);
			this.AddThisCardControllerToList(CardControllerListType.ReplacesTurnTakerController);
			this.AddThisCardControllerToList(CardControllerListType.ReplacesCardSource);
		}

		public override IEnumerator Play()
		{
			Card rep = this.FindCard("RepresentativeOfEarth");
			if(!rep.IsInPlay)
			{
				if(rep.IsInDeck || rep.IsInTrash)
				{
					IEnumerator playE = this.PlayCard(rep);
					if(this.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(playE);
					}
					else
					{
						this.GameController.ExhaustCoroutine(playE);
						yield return null;
					}
				}
			}
			// Re-checked after the play attempt. A representative that is not in play skips the
			// power but still reaches the trash and shuffle.
			if(rep.IsInPlay)
			{
				IEnumerator powerE = this.UsePowerResponse();
				if(this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(powerE);
				}
				else
				{
					this.GameController.ExhaustCoroutine(powerE);
					yield return null;
				}
			}
			// This card is moved to the trash before the shuffle, so it goes back into the deck
			// with the rest of the trash.
			IEnumerator e = this.MoveCard(this.Card, this.TurnTaker.Trash, false, false, false, true);
			if(this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(e);
			}
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			e = this.ShuffleTrashIntoDeck(this.TurnTaker);
			if(this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(e);
			}
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			yield break;
		}

		private IEnumerator UsePowerResponse()
		{
			if(this._representative == null)
			{
				Card rep = this.FindCard("RepresentativeOfEarth");
				if (rep != null)
				{
					this._representative = rep.NextToLocation.TopCard;
				}
			}
			if (this._representative != null)
			{
				this._cardSources = new Dictionary<Power, CardSource>();
				List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
				IEnumerator e = this.SelectCard(this.DecisionMaker, SelectionType.UsePower, new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsHeroCharacterCard && c.Location.IsHeroPlayAreaRecursive && !c.IsIncapacitatedOrOutOfGame, (string)null, true, false, null, null), storedResults, false, null);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(e);
				}
				else
				{
					this.GameController.ExhaustCoroutine(e);
					yield return null;
				}
				SelectCardDecision decision = storedResults.FirstOrDefault<SelectCardDecision>();
				if (decision != null && decision.SelectedCard != null)
				{
					this._powerUser = decision.SelectedCard;
					HeroTurnTakerController userHttc = this.FindHeroTurnTakerController(decision.SelectedCard.Owner.ToHero());
					e = this.SelectAndUsePower(userHttc, true, (Power power) => power.CardSource != null && power.CardSource.Card == this._representative, null, true, true, true);
					if (this.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(e);
					}
					else
					{
						this.GameController.ExhaustCoroutine(e);
						yield return null;
					}
				}
			}
			// Reset even when no representative was found or no hero was chosen, which ends all
			// replacements.
			this._representative = null;
			this._powerUser = null;
			this._cardSources = null;
			yield return null;
		}

		public override Card AskIfCardIsReplaced(Card card, CardSource cardSource)
		{
			if (this._representative != null && this._powerUser != null && card.IsHeroCharacterCard)
			{
				CardController repController = this.FindCardController(this._representative);
				IEnumerable<CardController> controllers =
					from cs in cardSource.CardSourceChain
					select cs.CardController;
				// Only applies to a query from the representative's own card source whose chain
				// also holds this card, and only about that source controller's own card. Null
				// leaves the card unchanged.
				if (controllers.Contains(repController) && controllers.Contains(this) && this._representative == cardSource.Card && card == cardSource.CardController.CardWithoutReplacements)
				{
					return this._powerUser;
				}
			}
			return null;
		}

		public override TurnTakerController AskIfTurnTakerControllerIsReplaced(TurnTakerController ttc, CardSource cardSource)
		{
			if (this._representative != null && this._powerUser != null && cardSource.AllowReplacements)
			{
				TurnTakerController repTtc = this.FindCardController(this._representative).TurnTakerControllerWithoutReplacements;
				if (ttc == repTtc)
				{
					// Applies when the source is the representative itself or this card is in the
					// chain. The representative's controller is then swapped for the controller of
					// _powerUser's owner.
					if (cardSource.CardController.CardWithoutReplacements == this._representative || cardSource.CardSourceChain.Any((CardSource cs) => cs.CardController == this))
					{
						return this.FindTurnTakerController(this._powerUser.Owner);
					}
				}
			}
			return null;
		}

		public override CardSource AskIfCardSourceIsReplaced(CardSource cardSource)
		{
			if (this._representative != null && this._powerUser != null && this.FindCardController(this._representative).CardWithoutReplacements == cardSource.CardController.CardWithoutReplacements)
			{
				// The same CardSource object is returned, now carrying this card as an associated
				// source.
				cardSource.AddAssociatedCardSource(this.GetCardSource(null));
				return cardSource;
			}
			return null;
		}

		public override void PrepareToUsePower(Power power)
		{
			base.PrepareToUsePower(power);
			// This relies on _cardSources having been set by UsePowerResponse. Because Add throws
			// on a power already present, each Prepare must pair with one Finish.
			if (this.ShouldAssociateThisCard(power))
			{
				this._cardSources.Add(power, this.GetCardSource(null));
				power.CardController.AddAssociatedCardSource(this._cardSources[power]);
			}
		}

		public override void FinishUsingPower(Power power)
		{
			base.FinishUsingPower(power);
			if (this.ShouldAssociateThisCard(power))
			{
				power.CardController.RemoveAssociatedCardSource(this._cardSources[power]);
				this._cardSources.Remove(power);
			}
		}

		private bool ShouldAssociateThisCard(Power power)
		{
			// Only powers that have a card source and belong to the representative's controller
			// are associated.
			return this.FindCardController(this._representative) == power.CardController && power.CardSource != null;
		}
	}
}
