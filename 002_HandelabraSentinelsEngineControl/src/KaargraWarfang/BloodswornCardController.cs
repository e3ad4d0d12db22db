/*
 * Serves as a shared base for cards that need the CrowdsFavor card, its hero and bloodsworn favor
 * token pools, and the title sub-deck with its sub play area. Each property looks its object up on
 * first access and caches it in a private field. A lookup that returns null is repeated on the
 * next access.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
	public abstract class BloodswornCardController : CardController
	{
		public TokenPool HeroFavorPool
		{
			get
			{
				if(_heroFavorPool == null)
				{
					_heroFavorPool = TurnTaker.FindCard("CrowdsFavor").FindTokenPool(TokenPool.HeroFavorPoolIdentifier);
				}
				return _heroFavorPool;
			}
		}
		
		public TokenPool BloodswornFavorPool
		{
			get
			{
				if(_bloodswordFavorPool == null)
				{
					_bloodswordFavorPool = TurnTaker.FindCard("CrowdsFavor").FindTokenPool(TokenPool.BloodswornFavorPoolIdentifier);
				}
				return _bloodswordFavorPool;
			}
		}
		
		public Location TitleDeck
		{
			get
			{
				if(_titleDeck == null)
				{
					// The deck and its play area share the identifier TitleDeck but are resolved
					// through different lookups.
					_titleDeck = TurnTaker.FindSubDeck("TitleDeck");
				}
				return _titleDeck;
			}
		}
		
		public Location TitleDeckPlayArea
		{
			get
			{
				if(_titlePlayArea == null)
				{
					_titlePlayArea = TurnTaker.FindSubPlayArea("TitleDeck");
				}
				return _titlePlayArea;
			}
		}

		public Card CrowdsFavor
		{
			get
			{
				if (this._crowdsFavor == null)
				{
					this._crowdsFavor = TurnTaker.FindCard("CrowdsFavor");
				}
				return _crowdsFavor;
			}
		}
		
		private Location _titleDeck;
		private Location _titlePlayArea;
		private TokenPool _bloodswordFavorPool;
		private TokenPool _heroFavorPool;
		private Card _crowdsFavor;

		#region constructors
		public BloodswornCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{

		}

		#endregion
	}
}
