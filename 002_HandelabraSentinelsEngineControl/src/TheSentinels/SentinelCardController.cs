/*
 * Base class for the team's cards. It finds each of the four character cards by identifier on
 * first use. On every read it returns a replacement card instead when the game controller reports
 * one. It also offers a filter for the team's active character cards, and a helper that asks the
 * player to pick a living team character card as a damage source and returns the pick through a
 * list the caller supplies.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class SentinelCardController : CardController
	{

		private Card _idealist;
		private Card _mainstay;
		private Card _medico;
		private Card _writhe;

		public SentinelCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		/// <summary>
		/// Deferred query, evaluated again on each enumeration, so counts reflect the current
		/// state.
		/// </summary>
		protected IEnumerable<Card> ActiveHeroCharacterCards
		{
			get
			{
				return CharacterCards.Where(c => c.IsActive);
			}
		}

		protected IEnumerator SelectActiveHeroCharacterCardToDealDamage(List<Card> storedResults, int damageAmount, DamageType damageType)
		{
		List<SelectCardDecision> storedDecision = new List<SelectCardDecision>();

		// A template action with no source or target, passed to the selection so the choice
		// carries the pending damage amount and type.
		DealDamageAction testAction = new DealDamageAction(GetCardSource(), null, null, damageAmount, damageType);

			IEnumerator coroutine = SelectCard(DecisionMaker, SelectionType.HeroToDealDamage, new LinqCardCriteria((Card c) => c.Owner == TurnTaker &&
			c.IsCharacter && !c.IsIncapacitatedOrOutOfGame, "active Sentinels heroes"), storedDecision, false, testAction);

			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			SelectCardDecision decision = storedDecision.FirstOrDefault();
			if(decision != null)
			{
				// Callers read the first entry of storedResults and treat null as no pick.
				storedResults.Add(decision.SelectedCard);
			}
			yield break;
			
		}
		
		protected Card TheIdealist
		{
			get
			{
				// The lookup is cached after its first result, but the replacement check below
				// runs on every read.
				if (_idealist == null)
				{
					_idealist = FindCard("TheIdealistCharacter");
				}
				Card replaced = GameController.DoesCardGetReplaced(_idealist, GetCardSource());
				if (replaced != null)
				{
					return replaced;
				}
				return _idealist;
			}
		}

		protected Card Mainstay
		{
			get
			{
				if (_mainstay == null)
				{
					_mainstay = FindCard("MainstayCharacter");
				}
				Card replaced = GameController.DoesCardGetReplaced(_mainstay, GetCardSource());
				if (replaced != null)
				{
					return replaced;
				}
				return _mainstay;
			}
		}

		protected Card DrMedico
		{
			get
			{
				if (_medico == null)
				{
					_medico = FindCard("DrMedicoCharacter");
				}
				Card replaced = GameController.DoesCardGetReplaced(_medico, GetCardSource());
				if (replaced != null)
				{
					return replaced;
				}
				return _medico;
			}
		}

		protected Card Writhe
		{
			get
			{
				if (_writhe == null)
				{
					_writhe = FindCard("WritheCharacter");
				}
				Card replaced = GameController.DoesCardGetReplaced(_writhe, GetCardSource());
				if (replaced != null)
				{
					return replaced;
				}
				return _writhe;
			}
		}
	}
}
