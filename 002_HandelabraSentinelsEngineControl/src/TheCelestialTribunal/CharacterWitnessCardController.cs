/*
 * Environment card that, at the start of its owner's turn, lets one active hero's player use a
 * power printed on the card next to Representative of Earth as though that hero owned it. At the
 * end of that turn it heals when every active player discards. While the power is used, the three
 * replacement hooks and the power preparation pair redirect that card's references to itself and
 * its controller to the chosen hero, and attach this card's source to the power. _representative
 * and _powerUser are set inside StartOfTurnResponse and cleared at its end, so the redirection
 * exists only in that window.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	public class CharacterWitnessCardController : CardController
	{
		/// <summary>
		/// Non-null only while StartOfTurnResponse runs; each replacement hook checks it first and
		/// returns null otherwise.
		/// </summary>
		private Card _representative;
		/// <summary>
		/// Hero character card chosen to use the power; it stands in for the representative's card
		/// in AskIfCardIsReplaced.
		/// </summary>
		private Card _powerUser;
		/// <summary>
		/// Maps each power of the representative's card in use to the source this card attached to
		/// it, so FinishUsingPower removes exactly that source.
		/// </summary>
		private Dictionary<Power, CardSource> _cardSources;

		public CharacterWitnessCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			_representative = null;
			_powerUser = null;
			_cardSources = null;
			// These registrations let the engine consult the three Ask overrides below.
			AddThisCardControllerToList(CardControllerListType.ReplacesCards);
			AddThisCardControllerToList(CardControllerListType.ReplacesTurnTakerController);
			AddThisCardControllerToList(CardControllerListType.ReplacesCardSource);
		}

		public override void AddTriggers()
		{
			//At the end of the environment turn, each player may discard a card. If every active player discards a card in this way, targets next to a Trial and the card next to Representative of Earth regain {H} HP.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.GainHP }, null);

			//At the start of the environment turn, one player may use a power on the card next to Representative of Earth.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartOfTurnResponse, TriggerType.UsePower);

			base.AddTriggers();
		}

		private IEnumerator EndOfTurnResponse(PhaseChangeAction p)
		{
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			IEnumerator e = EachPlayerDiscardsCards(0, 1, storedResults);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(e);
			}
			else
			{
				GameController.ExhaustCoroutine(e);
				yield return null;
			}

			// The required count is the number of hero turn takers still active; with four heroes
			// and one incapacitated, three discards are needed.
			if (DidDiscardCards(storedResults, FindTurnTakersWhere((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame).Count()))
			{
				// Heals each target with a Trial next to it, plus the top card next to
				// Representative of Earth, by H.
				e = GainHP(DecisionMaker, (Card c) => c.NextToLocation.Cards.Where((Card nc) => nc.IsTrial).Count() > 0 || (FindCard("RepresentativeOfEarth") != null && FindCard("RepresentativeOfEarth").NextToLocation.TopCard == c), Game.H, null, false, null, null);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(e);
				}
				else
				{
					GameController.ExhaustCoroutine(e);
					yield return null;
				}
			}

			yield return null;
			yield break;
		}

		private IEnumerator StartOfTurnResponse(PhaseChangeAction p)
		{
			// The card is looked up through Representative of Earth; if that card is not found,
			// nothing happens and the fields are cleared below.
			if (_representative == null)
			{
				Card rep = FindCard("RepresentativeOfEarth");
				if (rep != null) _representative = rep.NextToLocation.TopCard;
			}

			if (_representative != null)
			{
				_cardSources = new Dictionary<Power, CardSource>();

				List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
				//One player with an active hero character card in play may use a power on the card next to Representative of Earth.
				IEnumerator e = SelectCard(DecisionMaker, SelectionType.UsePower, new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsHeroCharacterCard
					&& c.Location.IsHeroPlayAreaRecursive && !c.IsIncapacitatedOrOutOfGame, (Func<string>)null, true, false, null, null), storedResults, false, null);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(e);
				}
				else
				{
					GameController.ExhaustCoroutine(e);
					yield return null;
				}

				SelectCardDecision decision = storedResults.FirstOrDefault();
				if (decision != null && decision.SelectedCard != null)
				{
					_powerUser = decision.SelectedCard;
					HeroTurnTakerController httc = FindHeroTurnTakerController(decision.SelectedCard.Owner.ToHero());
					// Only powers whose source card is the representative's card are offered, and
					// they are used through the chosen hero's controller.
					e = SelectAndUsePower(httc, true, (Power power) => power.CardSource != null && power.CardSource.Card == _representative, null, true, true, true);

					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(e);
					}
					else
					{
						GameController.ExhaustCoroutine(e);
						yield return null;
					}
				}
			}

			// Clearing these ends the replacement window; without this, later actions by the
			// representative's card would still be redirected.
			_representative = null;
			_powerUser = null;
			_cardSources = null;
			yield return null;

			yield break;
		}

		public override Card AskIfCardIsReplaced(Card card, CardSource cardSource)
		{
			if (_representative != null && _powerUser != null && card.IsHeroCharacterCard)
			{
				CardController representativeController = FindCardController(_representative);
				IEnumerable<CardController> sourceChainControllers = cardSource.CardSourceChain.Select((CardSource cs) => cs.CardController);
				// Redirects only when both this card and the representative's controller are in
				// the source chain, the source is the representative's card, and the card asked
				// about is that card itself. The card's references to itself then resolve to the
				// chosen hero.
				if (sourceChainControllers.Contains(representativeController) && sourceChainControllers.Contains(this) && _representative == cardSource.Card && card == cardSource.CardController.CardWithoutReplacements)
				{
					return _powerUser;
				}
			}

			return null;
		}

		public override TurnTakerController AskIfTurnTakerControllerIsReplaced(TurnTakerController ttc, CardSource cardSource)
		{
			if (_representative != null && _powerUser != null && cardSource.AllowReplacements)
			{
				TurnTakerController repTTC = FindCardController(_representative).TurnTakerControllerWithoutReplacements;
				if (ttc == repTTC)
				{
					// The representative's turn taker controller is swapped for that of the power
					// user's owner when the source is the representative's card or the chain
					// includes this card.
					if (cardSource.CardController.CardWithoutReplacements == _representative || cardSource.CardSourceChain.Any((CardSource cs) => cs.CardController == this))
					{
						return FindTurnTakerController(_powerUser.Owner);
					}
				}
			}

			return null;
		}

		public override CardSource AskIfCardSourceIsReplaced(CardSource cardSource)
		{
			if (_representative != null && _powerUser != null && FindCardController(_representative).CardWithoutReplacements == cardSource.CardController.CardWithoutReplacements)
			{
				// Attaches this card's source to any source coming from the representative's card
				// and returns the same object.
				cardSource.AddAssociatedCardSource(GetCardSource(null));
				return cardSource;
			}

			return null;
		}

		public override void PrepareToUsePower(Power power)
		{
			base.PrepareToUsePower(power);

			if (ShouldAssociateThisCard(power))
			{
				// Paired with FinishUsingPower; the stored source lets the removal match this
				// addition exactly.
				_cardSources.Add(power, GetCardSource(null));
				power.CardController.AddAssociatedCardSource(_cardSources[power]);
			}
		}

		public override void FinishUsingPower(Power power)
		{
			base.FinishUsingPower(power);

			if (ShouldAssociateThisCard(power))
			{
				power.CardController.RemoveAssociatedCardSource(_cardSources[power]);
				_cardSources.Remove(power);
			}
		}

		private bool ShouldAssociateThisCard(Power power)
		{
			return (FindCardController(_representative) == power.CardController && power.CardSource != null);
		}
	}
}
