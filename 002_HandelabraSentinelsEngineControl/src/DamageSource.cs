/*
 * Describes where damage comes from: either a card or a turn taker, depending on which constructor
 * built it, with the other left null. Most queries check Card first and only fall back to
 * TurnTaker when no card is set, so a card's own answer wins. Queries that only make sense for
 * cards, such as IsTarget or IsHeroCharacterCard, return false for a turn-taker source.
 * GetCardSource turns a card source into a CardSource, through the game controller, for follow-up
 * actions such as destruction.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
	public class DamageSource
	{
		public GameController GameController;

		public Card Card;

		public TurnTaker TurnTaker;

		public bool IsCard
		{
			get
			{
				return Card != null;
			}
		}

		public bool IsTurnTaker
		{
			get
			{
				return TurnTaker != null;
			}
		}

		public bool IsCardOrTurnTaker
		{
			get
			{
				return IsCard || IsTurnTaker;
			}
		}

		/// <summary>
		/// Gives the card's title for a card source, the turn taker's name otherwise, and null when
		/// neither is set; HasTitleOrName and the log lines depend on that null.
		/// </summary>
		public string TitleOrName
		{
			get
			{
				if (IsCard)
				{
					return Card.Title;
				}
				else if (IsTurnTaker)
				{
					return TurnTaker.Name;
				}
				return null;
			}
		}

		public bool HasTitleOrName
		{
			get
			{
				return TitleOrName != null;
			}
		}

		public DamageSource(GameController gameController, Card card)
		{
			this.GameController = gameController;
			this.Card = card;
		}

		public DamageSource(GameController gameController, TurnTaker turnTaker)
		{
			this.GameController = gameController;
			this.TurnTaker = turnTaker;
		}

		/// <summary>
		/// Both cards must be non-null, so a turn-taker source never matches. Equality goes through
		/// TargetEqualityComparer rather than reference comparison.
		/// </summary>
		public bool IsSameCard(Card card)
		{
			return this.Card != null && card != null && 
				TargetEqualityComparer.AreCardsTheSameTarget(this.Card, card);
		}

		/// <summary>
		/// Stops at the first match; an empty sequence gives false.
		/// </summary>
		public bool IsOneOfTheseCards(IEnumerable<Card> cards)
		{
			foreach (Card item in cards)
			{
				if (IsSameCard(item))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsNemesisOf(Card card)
		{
			return this.Card != null && GameController.Game.AreNemeses(this.Card, card);
		}

		public bool DoesApplyToCriteria(System.Func<Card, bool> criteria)
		{
			return this.Card != null && criteria(this.Card);
		}

		/// <summary>
		/// Gives null for a turn-taker source; otherwise wraps the card's controller, as found by
		/// the game controller.
		/// </summary>
		public CardSource GetCardSource()
		{
			if (Card != null)
			{
				return new CardSource(GameController.FindCardController(Card));
			}
			else
			{
				return null;
			}
		}

		public bool IsHero
		{
			get
			{
				if (Card != null)
				{
					return Card.IsHero;
				}
				if (TurnTaker != null)
				{
					return TurnTaker.IsHero;
				}
				return false;
			}
		}

		public bool IsHeroCharacterCard
		{
			get
			{
				if (Card != null)
				{
					return Card.IsHeroCharacterCard;
				}
				return false;
			}
		}

		public bool IsVillain
		{
			get
			{
				if (Card != null)
				{
					return Card.IsVillain;
				}
				else if (TurnTaker != null)
				{
					return TurnTaker.IsVillain;
				}
				return false;
			}
		}

		public bool IsEnvironment
		{
			get
			{
				if (IsEnvironmentCard) return true;
				if (TurnTaker != null)
				{
					return TurnTaker.IsEnvironment;
				}
				return false;
			}
		}

		public bool IsEnvironmentCard
		{
			get
			{
				if (Card != null)
				{
					return Card.IsEnvironment;
				}
			return false;
			}
		}

		public bool IsTarget
		{
			get
			{
				if (Card != null)
				{
					return Card.IsTarget;
				}
				return false;
			}
		}

		/// <summary>
		/// A turn-taker source always counts as present, so only card sources can be ruled out by
		/// leaving play.
		/// </summary>
		public bool IsInPlayAndHasGameText
		{
			get
			{
				if (Card != null)
				{
					return Card.IsInPlayAndHasGameText;
				}
				else if (TurnTaker != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A card source reports the card's owner, while a turn-taker source reports itself.
		/// </summary>
		public TurnTaker Owner
		{
			get
			{
				if (Card != null)
				{
					return Card.Owner;
				}
				else if (TurnTaker != null)
				{
					return TurnTaker;
				}
				return null;
			}
		}

		public override string ToString()
		{
			return "[DamageSource: TitleOrName=" + TitleOrName + ", Card=" + Card + ", TurnTaker=" + TurnTaker + "]";
		}
	}
}
