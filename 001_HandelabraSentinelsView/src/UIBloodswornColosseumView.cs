/*
 * Lists the cards of one of the card owner's locations and toggles between its first sub play area
 * and its first sub deck. Start loads the play area, which matches _showingPlayArea starting as
 * true. Each ShowTitleDeck call flips the flag, stops the location's coroutines, clears its card
 * views and reloads from the other location.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.View
{
public class UIBloodswornColosseumView : MonoBehaviour
{
	public UICardLocation CardLocation;
	public UICardView CardView;
	public UIButton TitleDeckButton;
	public UILabel TitleDeckButtonLabel;

	private bool _showingPlayArea = true;

	//===========================================================
	// CODE
	//===========================================================
	private void Start()
	{
		// Disable the button if not a real game (the Deck Viewer)
		TitleDeckButton.gameObject.SetActive(UIGameView.Instance != null);

		// Add cards from SubPlayArea location
		Location subPlayArea = CardView.Card.Owner.SubPlayAreas.First();
		CardLocation.AddCardsFromLocation(subPlayArea, false, true, null, null);
	}

	public void ShowTitleDeck()
	{
		_showingPlayArea = !_showingPlayArea;

		Location locationToReveal = null;
		string message = null;

		if (_showingPlayArea)
		{
			locationToReveal = CardView.Card.Owner.SubPlayAreas.First();
			message = "show title deck";
		}
		else
		{
			locationToReveal = CardView.Card.Owner.SubDecks.First();
			message = "show available titles";
		}

		CardLocation.StopAllCoroutines();
		CardLocation.RemoveAllCardViews();
		CardLocation.AddCardsFromLocation(locationToReveal, false, false, null, null);
		// The label names what the next press will do, so it reads "show title deck" while the
		// play area is shown.
		TitleDeckButtonLabel.text = message;
	}
}
}
