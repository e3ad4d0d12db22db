/*
 * Shows the decks a player can pick from as a sorted, scrollable table of small card views and
 * moves views between this table and a linked DeckSelectionArea. AddCards builds one view per
 * card, attaches variant cards and handlers, and records every card it accepts in AvailableCards.
 * Sorting, moving, restoring a saved selection and the reposition sanity check all use
 * AvailableCards to decide which views belong here. Layout changes are requested through
 * NeedReposition and carried out once per frame in Update. The table then calls back into
 * OnTableReposition, which hands views that belong elsewhere to one of OtherAreas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
namespace Handelabra.Sentinels.View
{
	public class AvailableDecksArea: MonoBehaviour
	{
		/// <summary>
		/// isSelected is true when the view has just gone into the selection area; originalIndex is
		/// its position in the list it left.
		/// </summary>
		public delegate void CardViewWasMovedHandler(AvailableDecksArea area, UICardView cardView, bool isSelected, int? originalIndex = null, bool dragged = false);
		public event CardViewWasMovedHandler OnCardViewWasMoved;
		public UISmoothTable Table;
		public UIScrollView ScrollView;
		public UIDepthManagedDragDropContainer depthManageContainer;
		public DeckSelectionArea SelectionArea;
		public VariantInfoPanel VariantInfoPanel;
		public List<AvailableDecksArea> OtherAreas = new List<AvailableDecksArea>();
		/// <summary>
		/// Set by any method that changes the children; Update turns it into one table reposition
		/// per frame however many changes were made.
		/// </summary>
		[System.NonSerialized] public bool NeedReposition;
		[System.NonSerialized] public List<GameSetupCardView> AvailableCardViews = new List<GameSetupCardView>();
		[System.NonSerialized] public List<Card> AvailableCards = new List<Card>();
		[System.NonSerialized] GameConstants.DeckSorting _deckSorting;
		/// <summary>
		/// Expansion order from the product data, loaded on first use by SortCards and kept for the
		/// life of the component.
		/// </summary>
		[System.NonSerialized] List<string> _orderedIdentifiers;
		[System.NonSerialized] public bool ResetScrollViewOnEnable;
		/// <summary>
		/// Reads the player's saved sort choice, falling back to the default; AddCards calls this
		/// again so a changed preference applies to new cards.
		/// </summary>
		public void UpdateSorting()
		{
			_deckSorting = (GameConstants.DeckSorting)PlayerPrefsX.GetInt(GameConstants.DeckSortingKey, (int)GameConstants.DeckSortingDefaultValue);
		}
		void Start()
		{
			UpdateSorting();

			Table.onReposition += OnTableReposition;
			// The table orders its children with the same comparison AddCards uses; children
			// without a card view or card compare as equal.
			Table.onCustomSort += delegate(Transform x, Transform y) {
				if (x != null && y != null)
				{
					UICardView viewX = x.GetComponent<UICardView>();
					UICardView viewY = y.GetComponent<UICardView>();
					if (viewX != null && viewY != null && viewX.Card != null && viewY.Card != null)
					{
						return SortCards(viewX.Card, viewY.Card);
					}
				}
				return 0;
			};
			StartCoroutine(EnableSmoothTable());
		}
		void Update()
		{
			if (NeedReposition)
			{
				Table.repositionNow = true;
				NeedReposition = false;
			}
		}
		void OnEnable()
		{
			SelectionArea.dropHandler.enabled = true;
			// Lays the table out in one jump with animation off, so cards do not slide into place
			// while the scroll view is being reset.
			if (ResetScrollViewOnEnable)
			{
				Table.animateSmoothly = false;
				Table.Reposition();
				Table.animateSmoothly = true;
				ScrollView.ResetPosition();
				ResetScrollViewOnEnable = false;
			}
		}
		void OnDisable()
		{
			SelectionArea.dropHandler.enabled = false;
		}
		/// <summary>
		/// animateSmoothly is switched on only after three frames have ended, so repositions in
		/// those first frames keep the table's prior setting.
		/// </summary>
		IEnumerator EnableSmoothTable()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			Table.animateSmoothly = true;
		}
		
		/// <summary>
		/// Playable decks always come before unplayable ones, whatever the sorting. ByExpansion:
		/// same expansion falls back to sort name, a null expansion goes first, and two listed
		/// expansions follow the product order; if either expansion is unlisted the pair compares
		/// as equal. ByComplexityDifficulty uses Complexity, else Difficulty: values 2 and 3 give
		/// -1, equal values (both null included) fall back to sort name, and null goes first. Any
		/// other sorting compares sort names only.
		/// </summary>
		int SortCards(Card cardX, Card cardY)
		{
			if (_orderedIdentifiers == null)
			{
				_orderedIdentifiers = DLCHelper.ProductDataModel.OrderedExpansionIdentifiers.ToList();
			}
			if (cardX != null && cardY != null && cardX.ParentDeck != null && cardY.ParentDeck != null)
			{
				// Playable decks first, then by the chosen sorting
				DeckDefinition t1 = cardX.ParentDeck;
				DeckDefinition t2 = cardY.ParentDeck;
				bool x1 = DLCHelper.IsDeckPlayable(t1.Identifier);
				bool y1 = DLCHelper.IsDeckPlayable(t2.Identifier);
				if (x1 && !y1) { return -1; }
				if (!x1 && y1) { return 1; }
				string sortNameX = t1.SortName;
				string sortNameY = t2.SortName;
				if (_deckSorting == GameConstants.DeckSorting.ByExpansion)
				{

					string expansionX = t1.ExpansionIdentifier;
					string expansionY = t2.ExpansionIdentifier;
					if (expansionX == expansionY) { return sortNameX.CompareTo(sortNameY); }
					if (expansionX == null) { return -1; }
					if (expansionY == null) { return 1; }
					if (_orderedIdentifiers.Contains(expansionX) && _orderedIdentifiers.Contains(expansionY))
					{
						int expansionIndexX = _orderedIdentifiers.IndexOf(expansionX);
						int expansionIndexY = _orderedIdentifiers.IndexOf(expansionY);
						return expansionIndexX.CompareTo(expansionIndexY);
					}
				}
				else
				{
					if (_deckSorting == GameConstants.DeckSorting.ByComplexityDifficulty)
					{
						// Difficulty stands in for decks that have no Complexity value.
						float? complexityX = cardX.Definition.Complexity ?? cardX.Definition.Difficulty;
						float? complexityY = cardY.Definition.Complexity ?? cardY.Definition.Difficulty;
						if (complexityX == complexityY) { return sortNameX.CompareTo(sortNameY); }
						if (complexityX == null) { return -1; }
						if (complexityY == null) { return 1; }
						return complexityX.Value.CompareTo(complexityY.Value);
					}
					return sortNameX.CompareTo(sortNameY);
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Sorts the cards, then creates one view per card parented to the table. Each view is
		/// named after its owner's identifier, which is the name
		/// EnsureCorrectIdentifiersAreSelected and DeckSelectionArea.SelectedIdentifiers compare
		/// against. The optional handlers are subscribed on each view, not stored on this area.
		/// </summary>
		public void AddCards(IEnumerable<Card> cards, bool useDeckBackSprite = false, GameSetupCardView.VariantChangedHandler variantChangedHandler = null, HashSet<string> foilIdentifiers = null, GameSetupCardView.VariantChangedHandler foilChangedHandler = null, GameSetupCardView.VariantChangedHandler difficultyChangedHandler = null)
		{
			// ClearAvailableCards with no criterion sets up both lists.
			if (AvailableCards == null)
			{
				ClearAvailableCards();
			}

			UpdateSorting();

			// sort the cards by the chosen sorting
			List<Card> cardsList = cards.ToList();
			cardsList.Sort(SortCards);

			foreach (Card card in cardsList)
			{
				

				//prefab/view code
				UICardView cardView = UICardViewFactory.CreateCard(card, UICardViewFactory.CardType.SmallCard, this.Table.gameObject, false, false, useDeckBackSprite, false, true, null, null, true, true, false, true, null, null).GetComponent<UICardView>();
				cardView.gameObject.name = card.Owner.Identifier;
				UIShowFullCard showFullCard = cardView.GetComponent<UIShowFullCard>();
				// The full-card viewer pages through the table's current children;
				// OnTableReposition refreshes this list after every layout.
				showFullCard.ContextCardViews = Table.GetChildList().Select(t => t.GetComponent<UICardView>());
				showFullCard.ShowComplexityDifficulty = true;
				showFullCard.ShowVariantCards = true;
				
				if (useDeckBackSprite)
				{
					cardView.CardImage.spriteName = card.Owner.Identifier + "DeckBack";
					showFullCard.ShowBackSide = true;
				}
				GameSetupCardView v = cardView.GetComponent<GameSetupCardView>();
				if (v != null)
				{
					v.ChooseAtlas();
					AvailableCardViews.Add(v);

					// Track source of card in case we move it to the SelectionArea
					v.SourceArea = this;

					// Stays hidden unless at least one variant is found below.
					v.VariantsButton.gameObject.SetActive(false);

					// Playable decks get coloured variant controls; unplayable ones are greyed out
					// and tagged with their expansion instead.
					if (DLCHelper.IsDeckPlayable(card.ParentDeck.Identifier))
					{
						Color deckColor = Color.white;
                        if (card.BackgroundColor is string)
                        {
                            deckColor = HexColor.HexToRGB(card.BackgroundColor);
                        }
						v.VariantsBannerSprite.color = deckColor;
						v.VariantsButton.SetDynamicColors(deckColor, 0.5f, 0.97f);
						
						// The base card is first in the list, followed by each available variant
						// built from the same owner and location.
						List<Card> cardVariations = new List<Card>();
						cardVariations.Add(card);
						IEnumerable<CardDefinition> variants = PromoHelper.AvailableVariantsForDeck(card.ParentDeck);
						foreach (CardDefinition variant in variants)
						{
							bool isFoilVariant = foilIdentifiers != null && foilIdentifiers.Contains(variant.PromoIdentifier);
							Card variantCard = new Card(variant, card.Owner, 0, isFoilVariant);

							variantCard.Location = card.Location;
							v.VariantsButton.gameObject.SetActive(true);
							cardVariations.Add(variantCard);
							// Variant cards are recorded as belonging here, so a view showing a
							// variant still passes the sanity checks in both areas.
							AvailableCards.Add(variantCard);
						}
						
						v.Variants = cardVariations;
					}
					else
					{
						// "Coming Soon" img
						v.UICardView.CardImage.color = Color.gray;

						v.ExpansionSprite.gameObject.SetActive(true);
						v.ExpansionSprite.spriteName = card.ParentDeck.ExpansionIdentifier;
						Product p = DLCHelper.ProductDataModel.FindProduct(card.ParentDeck.ExpansionIdentifier);
						v.ExpansionArrowSprite.color = HexColor.HexToRGB(p.BackgroundColor);
					}

					if (card.IsHero)
					{
						v.ConfigurePlayerMakerWithHeroIdentifier(card.ParentDeck.Identifier);
					}

					if (variantChangedHandler != null)
					{
						v.OnVariantChanged += variantChangedHandler;
					}
					if (foilChangedHandler != null)
					{
						v.OnFoilChanged += foilChangedHandler;
					}
					if (difficultyChangedHandler != null)
					{
						v.OnDifficultyChanged += difficultyChangedHandler;
					}

					if (depthManageContainer != null)
					{
						depthManageContainer.AddDepthManagedItemToTop(cardView.gameObject);
					}

					cardView.dragScrollView.scrollView = ScrollView;
					// In portrait, cards in the table cannot be dragged; DeckSelectionArea.AddItem
					// turns dragging back on for hero and villain team cards.
					if (GameConstants.IsPortrait)
					{
						v.GetComponent<UIDepthManagedDragDropItem>().enabled = false;
					}
				}
				else
				{
					Debug.LogError("Card view does not have a GameSetupCardView component!", this);
				}
			}
			// Base cards are added after their variants, in sorted order.
			AvailableCards.AddRange(cardsList);

			NeedReposition = true;		
		}
		

		//moves the cardView to the correct position/size
		public void AddItem(Transform item)
		{
			item.parent = this.Table.transform;
			NGUITools.MarkParentAsChanged(item.gameObject);

			if (depthManageContainer != null)
			{
				depthManageContainer.AddDepthManagedItemToTop(item.gameObject);
			}
			UICardView v = item.GetComponent<UICardView>();
			v.dragScrollView.scrollView = ScrollView;
			if (GameConstants.IsPortrait)
			{
				item.GetComponent<UIDepthManagedDragDropItem>().enabled = false;
			}

			NeedReposition = true;

		}
		/// <summary>
		/// Any child whose card is not in AvailableCards is offered to each of OtherAreas in turn
		/// and stops at the first that accepts it. A view no area accepts stays where it is and is
		/// logged again on the next layout.
		/// </summary>
		private void OnTableReposition()
		{
			IEnumerable<UICardView> views = Table.GetChildList().Select(t => t.GetComponent<UICardView>());
			// Do a sanity check to make sure there's no incorrect view
			IEnumerable<UICardView> wrongViews = views.Where(v => !AvailableCards.Contains(v.Card));
			foreach (UICardView wr in wrongViews)
			{
				Debug.Log("Found wrong view in available area: " + wr);
				foreach (AvailableDecksArea area in OtherAreas)
				{
					if (area.ReturnCardView(wr))
					{
						Debug.Log("Returned view!");
						// The moved view leaves the table, so it is laid out again next frame.
						NeedReposition = true;
						break;
					}
				}
			}

			// Constrain cards to Y-axis when moving in Available Area
			foreach (Transform child in Table.GetChildList())
			{
				UIDragDropItem d = child.GetComponent<UIDragDropItem>();
				// Table cards may only be dragged up and down, unlike in the selection area.
				d.restriction = UIDragDropItem.Restriction.Vertical;

				UIShowFullCard s = child.GetComponent<UIShowFullCard>();
				s.ContextCardViews = Table.GetChildList().Select(x => x.GetComponent<UICardView>());
			}
		}

		//Function used to remove extra cards from the AvailableDecksArea when needed
		public void ClearAvailableCards(Func<Card, bool> cardCriteria = null)
		{
			if (cardCriteria == null)
			{
				cardCriteria = (c) => { return true; };
			}

			if (AvailableCardViews != null)
			{
				foreach (GameSetupCardView v in AvailableCardViews.Where(cv => cardCriteria(cv.UICardView.Card)))
				{
					UnityEngine.Object.Destroy(v.gameObject);
				}
			}


			if (AvailableCards == null)
			{
				AvailableCards = new List<Card>();
			}
			else
			{
				AvailableCards = AvailableCards.Where(c => !cardCriteria(c)).ToList();
			}
			if (AvailableCardViews == null)
			{
				AvailableCardViews = new List<GameSetupCardView>();
			}
			else
			{
				AvailableCardViews = AvailableCardViews.Where(cv => !cardCriteria(cv.UICardView.Card)).ToList();
			}
		}

		/// <summary>
		/// Accepts the view only if its card was added to this area, so OtherAreas can be searched
		/// until the owner is found.
		/// </summary>
		public bool ReturnCardView(UICardView cardView)
		{
			if (AvailableCards.Contains(cardView.Card))
			{
				AddItem(cardView.transform);
				return true;
			}
			return false; // could not return card view
		}

		/// <summary>
		/// Makes the selection area hold exactly the decks named in identifiers, then shows the
		/// variant named for each deck in promoIdentifiers. The object is activated for the
		/// duration and its previous active state is restored at the end.
		/// </summary>
		public void EnsureCorrectIdentifiersAreSelected(IEnumerable<string> identifiers, IDictionary<string, string> promoIdentifiers, bool enforceVariantsInAvailableArea, HashSet<string> foilIdentifiers)
		{
			bool wasActive = gameObject.activeSelf;
			gameObject.SetActive(true);
			// Remove any wrong identifiers
			foreach (Transform child in SelectionArea.Grid.GetChildList())
			{
				GameSetupCardView v = child.GetComponent<GameSetupCardView>();
				// Views from another area go back to that area, into its selection area when still
				// wanted, else into its table.
				if (v.SourceArea != this)
				{
					if (identifiers.Contains(child.name))
					{
						v.SourceArea.SelectionArea.AddItem(child);
					}
					else
					{
						v.SourceArea.AddItem(child);
					}
				}
				else if (!identifiers.Contains(child.name))
				{
					AddItem(child);
				}
			}

			// Add any missing identifiers
			foreach (Transform child in Table.GetChildList())
			{
				if (identifiers.Contains(child.name))
				{
					SelectionArea.AddItem(child);
				}
			}

			// Update variants
			foreach (Transform child in SelectionArea.Grid.GetChildList())
			{
				GameSetupCardView v = child.GetComponent<GameSetupCardView>();
				string promoIdentifier = null;
				if (promoIdentifiers.ContainsKey(child.name))
				{
					promoIdentifier = promoIdentifiers[child.name];
				}
				// Foil choices apply only to selected decks; the table views below get the variant
				// without them.
				v.ShowVariant(promoIdentifier, foilIdentifiers);
			}

			if (enforceVariantsInAvailableArea)
			{
				foreach (Transform child in Table.GetChildList())
				{
					GameSetupCardView v = child.GetComponent<GameSetupCardView>();
					string promoIdentifier = null;
					if (promoIdentifiers.ContainsKey(child.name))
					{
						promoIdentifier = promoIdentifiers[child.name];
					}
					v.ShowVariant(promoIdentifier);
				}
			}

			// Update player marker
			foreach (GameSetupCardView v in AvailableCardViews)
			{
				v.UpdatePlayerMarker();
			}

			NeedReposition = true;
			SelectionArea.NeedReposition = true;
			gameObject.SetActive(wasActive);
		}

		/// <summary>
		/// Moves the item to the other side: from the table into the selection area, or from the
		/// selection area back to the table. The index is taken before the move, from the list the
		/// item leaves, and is passed to OnCardViewWasMoved.
		/// </summary>
		public void ToggleSelectedItem(Transform item)
		{
			List<Transform> children = null;
			int foundIndex = -1;
			bool wasSelected;
			if (Table.GetChildList().Contains(item))
			{
				children = Table.GetChildList();
				foundIndex = children.IndexOf(item);
				SelectionArea.AddItem(item);
				NeedReposition = true;
				wasSelected = true;
			}
			else
			{
				children = SelectionArea.Grid.GetChildList();
				foundIndex = children.IndexOf(item);
				AddItem(item);
				SelectionArea.NeedReposition = true;
				wasSelected = false;
			}

			if (OnCardViewWasMoved != null)
			{
				UICardView cardView = item.GetComponent<UICardView>();
				if (cardView != null)
				{
					OnCardViewWasMoved(this, cardView, wasSelected, foundIndex);
				}
			}
		}

	}
}
