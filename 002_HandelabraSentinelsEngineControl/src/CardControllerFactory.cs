using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// When a card is belong manipulated, we want to know how to handle the card. That kind of logic
	/// is contained here.
	/// </summary>
	public class CardControllerFactory
	{
		public static CardController CreateInstance(Card card, TurnTakerController turnTakerController, string overrideNamespace = null)
		{
			CardController cardController = null;
			// A non-null PromoIdentifier takes priority, so promo cards load their own controller
			// class.
			string identifier = card.Definition.Identifier;
			if (card.Definition.PromoIdentifier != null)
			{
				identifier = card.Definition.PromoIdentifier;
			}

			// The deck identifier forms part of the namespace; overrideNamespace replaces it, for
			// example to load a controller from another deck.
			var deckNamespace = turnTakerController.TurnTaker.DeckDefinition.Identifier;
			if (overrideNamespace != null)
            {
				deckNamespace = overrideNamespace;
            }

			// For deck "Foo" and card "Bar" this gives
			// Handelabra.Sentinels.Engine.Controller.Foo.BarCardController.
			string cardControllerName = $"Handelabra.Sentinels.Engine.Controller.{deckNamespace}.{identifier}CardController";
			try 
			{
				// Get the cardController type; a variant without a class of its own gets its base card's.
				Type cardControllerType = Type.GetType(cardControllerName) ?? Type.GetType($"Handelabra.Sentinels.Engine.Controller.{deckNamespace}.{card.Definition.Identifier}CardController");
				if (cardControllerType != null)
				{
					// Make an instance of it
					object typeInstance = Activator.CreateInstance(cardControllerType, new object[] { card, turnTakerController });
					if(typeInstance != null && typeInstance is CardController)
                    {
						cardController = (CardController)typeInstance;
					}
				}
			}
			catch (Exception ex) 
			{
				// Errors are logged, not rethrown, so a card whose controller fails to load still
				// gets the generic controller.
				Log.Error(ex.Message);
			}

			// This covers a missing type, a failed construction, or a type that is not a
			// CardController. A character card then still gets the character controller of its
			// kind.
			if(cardController == null)
            {
				cardController = card.IsHeroCharacterCard ? new HeroCharacterCardController(card, turnTakerController)
					: card.IsVillainTeamCharacter ? new VillainTeamCharacterCardController(card, turnTakerController)
					: new CardController(card, turnTakerController);
			}

			return cardController;
		}
	}
}
