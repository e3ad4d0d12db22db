/*
 * Keeps the card views of one location inside an NGUI table or grid, and uses the table when both
 * are set. Cards are sorted by OrderedCardsFromLocation or OrderedCardsFromCombinedLocations.
 * AddCardViewForCard then creates each view through UICardViewFactory, places it with
 * GetPositionForNextChild and layers it through the depth-managed container. The coroutine
 * variants yield one frame per card. SyncCardViewsToCards matches the existing views to a card
 * set: it destroys stale views, adds the missing ones and refreshes the rest. RepositionContainer
 * only flags the container, which does the layout on its own later update.
 */
using UnityEngine;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Handelabra.Sentinels.View
{
	public class UICardLocation : MonoBehaviour
	{	
		/// <summary>
		/// GetDepthLocation picks BOTTOM for cards that sit next to another card and TOP for
		/// everything else.
		/// </summary>
		public enum DepthLocation
		{
			TOP,
			BOTTOM
		}

		public UICardLocationTable table;
		public UIGrid grid;
		public UIScrollView scrollView;
		public UIPanel mainPanel;
        public UIWidget.Pivot targetPivot;
        public UIDepthManagedDragDropContainer depthManageContainer;
        public UIPanel HintPanel;
        public UIWidget mainWidget;
        public CardLocationScrollBarDirection ScrollBarDirection;
        public Transform ScrollBarPrefab;

        /// <summary>
        /// RefreshLayout falls back to this when it gets no clearHighlight argument.
        /// </summary>
        public bool ClearHighlightOnRefresh = true;

        public bool AllowExtraColumn = true;
        /// <summary>
        /// When set, a second copy with the same Identifier and MagicNumber reuses the existing
        /// view through ShowExtraCopy instead of getting a view of its own.
        /// </summary>
        public bool CombineMultipleCopies;
        /// <summary>
        /// Applied to the cutout sprite of each newly created view only.
        /// </summary>
        public bool ShowCharacterCutoutSprites;

        public UICardViewFactory.CardType CardType;

		/// <summary>
		/// Holds the component added while drops are allowed, so the same instance can be destroyed
		/// when drops are turned off.
		/// </summary>
		[NonSerialized]
        private UICardLocationDropHandler dropHandler;
		
		/// <summary>
		/// Cached so RefreshLayout does not allocate a new yield instruction on every call.
		/// </summary>
		[NonSerialized]
		private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
		
		public void Awake()
		{
            // Replaces any container set in the inspector with the first one found on this object
            // or its children, which may be null.
            this.depthManageContainer = this.GetComponentInChildren<UIDepthManagedDragDropContainer>();
		}
		
		public void Start()
		{
			// Only fixed-column tables get the extra column. For example, 1920x1080 gives about
			// 1.78, so 3 columns become 4, while 1024x768 gives 1.33 and stays unchanged.
			if (AllowExtraColumn && table != null && table.columns > 0)
			{
				float characterScale = (float)Screen.width / (float)Screen.height;
				if (characterScale >= 1.6f)
				{
                    table.columns += 1;
                }
            }
            // Zero columns means a single-row, variable-width layout placed by
            // GetPositionForNextChild; micro cards there get horizontal padding only.
            if (table != null && table.columns == 0 && CardType == UICardViewFactory.CardType.MicroCard)
            {
                table.padding = new Vector2(6, 0);
            }
		}
		
		public void OnEnable()
		{
		}
		
		/// <summary>
		/// Returns null when the container is inactive. When combining copies it can return an
		/// existing view instead of creating one.
		/// </summary>
		public UICardView AddCardViewForCard(Card card, DepthLocation depthLocation, bool resolveH = true, bool showParent = false, bool showNextToCards = true, bool? overrideFlipped = null, bool repositionContainer = true)
		{
			UICardView cardView = null;

			// Requires table or grid to be set, because GetWidgetContainer returns null otherwise.
			var container = GetWidgetContainer().gameObject;
			if (container.activeInHierarchy)
			{
                if (CombineMultipleCopies)
                {
                    IEnumerable<UICardView> views = GetOrderedCardViews();

                    cardView = views.Where(c => c.Card.Identifier == card.Identifier && c.Card.MagicNumber == card.MagicNumber).FirstOrDefault();
                    if (cardView != null)
                    {
                        cardView.ShowExtraCopy();
                    }
                }

                if (cardView == null)
                {
                    cardView = UICardViewFactory.CreateCard(card, CardType, container, resolveH, true, false, showParent, showNextToCards, overrideFlipped, this, repositionContainer).GetComponent<UICardView>();
                    // Detaching first means GetPositionForNextChild only sees the views already in
                    // the container. That way it measures from the previous card rather than from
                    // this one.
                    cardView.transform.parent = null;
                    Vector3 pos = GetPositionForNextChild(cardView.transform);

                    cardView.transform.parent = container.transform;
                    cardView.transform.localScale = Vector3.one;
                    cardView.transform.localPosition = pos;
                    // Tells NGUI that the widgets under the view have a new parent, so they can
                    // find their panel again.
                    NGUITools.MarkParentAsChanged(cardView.gameObject);

                    UIWidget widget = cardView.GetComponent<UIWidget>();
                    widget.pivot = targetPivot;

                    UpdateDepth(cardView, depthLocation);

                    // Dragging the card then scrolls this location's list.
                    if (scrollView != null)
                        cardView.dragScrollView.scrollView = scrollView;

                    if (cardView.CharacterCutoutSprite != null)
                    {
                        cardView.CharacterCutoutSprite.gameObject.SetActive(ShowCharacterCutoutSprites);
                    }
                }
			}
			else
			{
				Debug.LogError("AddCardViewForCard called when card container ("+ this.name +") is not active in hierarchy! Card = "+ card.Identifier, this);
			}

			return cardView;
		}
		
		/// <summary>
		/// Moves an already built view into this location with the same placement steps and points
		/// its Location here. It does nothing, and logs nothing, when the container is inactive.
		/// </summary>
		public void AddExistingCardView(UICardView cardView, DepthLocation depthLocation)
		{
			var container = GetWidgetContainer().gameObject;
			if (container.activeInHierarchy)
			{
				Vector3 pos = GetPositionForNextChild(cardView.transform);

				cardView.transform.parent = container.transform;
				cardView.transform.localScale = Vector3.one;
				cardView.transform.localPosition = pos;
				NGUITools.MarkParentAsChanged(cardView.gameObject);
				
				UIWidget widget = cardView.GetComponent<UIWidget>();
				widget.pivot = targetPivot;

                cardView.Location = this;

				UpdateDepth(cardView, depthLocation);

                if (scrollView != null)
                    cardView.dragScrollView.scrollView = scrollView;
			}
		}
		
		/// <summary>
		/// The coroutine path adds one card per frame and cannot be awaited by the caller. Use
		/// AddCardsFromLocationCoroutine to wait for it to finish.
		/// </summary>
		public void AddCardsFromLocation(Location location, bool rotate = false, bool useCoroutine = true, IEnumerable<Card> extraCards = null, bool? overrideFlipped = null)
		{
			var cards = OrderedCardsFromLocation(location, extraCards);
			if (useCoroutine)
            {
                StartCoroutine(AddCardViewsCoroutine(cards, rotate, overrideFlipped: overrideFlipped));
            }
            else
            {
                AddCardViews(cards, rotate, overrideFlipped: overrideFlipped);
            }
		}

        public IEnumerator AddCardsFromLocationCoroutine(Location location, bool rotate = false, bool? overrideFlipped = null)
        {
            var cards = OrderedCardsFromLocation(location);
            yield return StartCoroutine(AddCardViewsCoroutine(cards, rotate, overrideFlipped: overrideFlipped));
        }

        /// <summary>
        /// Extra cards are appended before any sorting, so they take part in it. For example, a
        /// hand holding B, A1, A2 becomes A1, A2, B, with the two A cards kept in the owner's
        /// card-list order. A trash reverse puts the extras first. Other locations keep their own
        /// order.
        /// </summary>
        private IEnumerable<Card> OrderedCardsFromLocation(Location location, IEnumerable<Card> extraCards = null)
        {
			IEnumerable<Card> cards = location.Cards;
			if (extraCards != null)
			{
				cards = cards.Concat(extraCards);
			}
			
			//hand or deck, put them in order
			if (location.IsHand || location.IsDeck || location.IsUnderCard)
			{
				//sort by identifier, then in order of being added to the game
				if (location.IsUnderCard && location.OwnerCard.Identifier == "ResurrectionRitual")
				{
                    cards = cards.Reverse();
				}
				else
				{
					cards = cards.OrderBy(c => c.Identifier).ThenBy(c => c.Owner.GetAllCards().IndexOf(c));
				}
			}
			else if (location.IsTrash)
			{
				//reverse order so latest cards are on top
				cards = cards.Reverse();
			}

            return cards;
        }

        /// <summary>
        /// Ignores the per-location rules and orders everything by PlayIndex alone.
        /// </summary>
        private IEnumerable<Card> OrderedCardsFromCombinedLocations(IEnumerable<Location> locations, IEnumerable<Card> extraCards = null)
        {
            IEnumerable<Card> cards = locations.SelectMany(l => l.Cards);
            if (extraCards != null)
            {
                cards = cards.Concat(extraCards);
            }

            cards = cards.OrderBy(c => c.PlayIndex);
            

            return cards;
        }

		private DepthLocation GetDepthLocation(Location location)
		{
			return location.IsNextToCard ? DepthLocation.BOTTOM : DepthLocation.TOP;
		}
		
		/// <summary>
		/// repositionEachFrame is passed through as the repositionContainer flag of each add.
		/// Without it the container is repositioned once at the end, and the method waits one frame
		/// so the layout has run before the scroll view is reset.
		/// </summary>
		public IEnumerator AddCardViewsCoroutine(IEnumerable<Card> cards, bool rotate, bool resolveH = true, bool showParent = false, bool showNextToCards = true, bool? overrideFlipped = null, bool repositionEachFrame = false)
		{
			ResetScrollView();
			foreach (Card card in cards)
			{
				UICardView cardView = AddCardViewForCard(card, GetDepthLocation(card.Location), resolveH, showParent, showNextToCards, overrideFlipped, repositionEachFrame);
			
				if (rotate)
				{
					cardView.ApplyRotation();
				}
				
				yield return null;
			}
			
			if (!repositionEachFrame)
			{
				RepositionContainer();
				
				yield return null;
				
				ResetScrollView();
			}
		}
		
		/// <summary>
		/// Unlike the coroutine, the scroll view is reset in the same frame the reposition is
		/// flagged.
		/// </summary>
		public void AddCardViews(IEnumerable<Card> cards, bool rotate, bool resolveH = true, bool showParent = false, bool showNextToCards = true, bool? overrideFlipped = null, bool repositionEachFrame = false)
		{
			ResetScrollView();
			foreach (Card card in cards)
			{
				UICardView cardView = AddCardViewForCard(card, GetDepthLocation(card.Location), resolveH, showParent, showNextToCards, overrideFlipped, repositionEachFrame);
				
				if (rotate)
				{
					cardView.ApplyRotation();
				}
			}
			
			if (!repositionEachFrame)
			{
				RepositionContainer();
				ResetScrollView();
			}
		}
		
		/// <summary>
		/// Children are copied to a list first because RefreshDisplay can hand back a different
		/// view, which would disturb an index walk over the live container. Character cards get
		/// their image updated before the refresh. A replacement view gets a new depth from its
		/// card's location.
		/// </summary>
		public void RefreshAllCardViews()
		{
			Transform container = GetWidgetContainer().transform;
			if (container.childCount > 0)
			{
				List<Transform> childList = new List<Transform>();
				for (int i = 0; i < container.childCount; i++)
				{
					childList.Add(container.GetChild(i));
				}

				foreach (Transform child in childList)
				{
					UICardView cardView = child.GetComponent<UICardView>();
					if (cardView != null)
					{
                        if (cardView.Card != null && cardView.Card.IsCharacter)
                        {
                            UICardViewFactory.UpdateImageForCardView(cardView);
                        }

						var newCardView = cardView.RefreshDisplay();

                        if (newCardView != cardView)
                        {
                            UpdateDepth(newCardView, GetDepthLocation(newCardView.Card.Location));
                        }
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when there is no depth-managed container.
		/// </summary>
		private void UpdateDepth(UICardView cardView, DepthLocation depthLocation)
		{
			if (depthManageContainer != null)
			{
				if (depthLocation == DepthLocation.TOP)
				{
					depthManageContainer.AddDepthManagedItemToTop(cardView.gameObject);
				}
				else if (depthLocation == DepthLocation.BOTTOM)
				{
					depthManageContainer.AddDepthManagedItemToBottom(cardView.gameObject);
				}
			}
		}
		
		public IEnumerator SyncCardViewsToLocation(Location location, bool showParent = false, bool rotate = false)
		{
			IEnumerable<Card> cards = OrderedCardsFromLocation(location);

			// The whole location shares one depth choice rather than one per card.
			yield return StartCoroutine(SyncCardViewsToCards(cards, GetDepthLocation(location), showParent, rotate));
		}

        /// <summary>
        /// The depth comes from the first location, so the sequence must contain at least one
        /// location or First throws.
        /// </summary>
        public IEnumerator SyncCardViewsToCombinedLocations(IEnumerable<Location> locations, bool showParent = false, bool rotate = false)
        {
            IEnumerable<Card> cards = OrderedCardsFromCombinedLocations(locations);

            yield return StartCoroutine(SyncCardViewsToCards(cards, GetDepthLocation(locations.First()), showParent, rotate));
        }

		/// <summary>
		/// Runs in three steps: destroy the views that are no longer wanted, add views for cards
		/// without one, then refresh the views that were already present.
		/// </summary>
		public IEnumerator SyncCardViewsToCards(IEnumerable<Card> cards, DepthLocation depthLocation, bool showParent = false, bool rotate = false)
		{
			//remove extra views
			UICardView[] views = GetComponentsInChildren<UICardView>();
			// A view survives if its card is in the set or lies next to one of the set's cards.
			// Views with no card are never removed. The query is lazy and gets evaluated once by
			// Count and again by the loop.
			var viewsToRemove = views
				.Where(v => v.Card != null && !cards.Contains(v.Card) && !cards.Any(c => c.NextToLocation.Cards.Contains(v.Card)));
			// Depths are reset only when every current view is about to go. For example, 3 views
			// that are all stale trigger the reset; 3 views with 1 kept do not.
			if (views.Count() == viewsToRemove.Count() && depthManageContainer != null)
			{
				depthManageContainer.ResetDepths();
			}
			foreach (UICardView view in viewsToRemove)
			{
				UICardViewFactory.DestroyCardView(view);
			}
			
			//find missing views
			views = GetComponentsInChildren<UICardView>();
			// Compared against the views captured after the removals; the refresh loop below also
			// uses that array, so newly added views are not refreshed here.
			var missingCards = cards
				.Where(c => !views.Any(v => v.Card == c));
			
			//add card views for missing cards
			yield return StartCoroutine(AddCardViewsCoroutine(missingCards, rotate, resolveH: true));
			
			//refesh!
			foreach (UICardView view in views)
			{
				view.RefreshDisplay();
			}
		}
		
		/// <summary>
		/// Depths are reset whenever exactly one view is present, before the lookup. A card without
		/// a view is ignored.
		/// </summary>
		public void RemoveCardViewForCard(Card card)
		{
			UICardView[] views = GetComponentsInChildren<UICardView>();
			if (views.Length == 1 && depthManageContainer != null)
			{
				depthManageContainer.ResetDepths();
			}
			UICardView cardView = views.FirstOrDefault(v => v.Card == card);
			if (cardView != null)
			{
				UICardViewFactory.DestroyCardView(cardView);
			}
		}
		
		/// <summary>
		/// Always takes child 0 until none remain, so DestroyCardView has to take the child out of
		/// the container at once for the loop to end.
		/// </summary>
		public void RemoveAllCardViews()
		{
			Transform container = GetWidgetContainer().transform;
			while (container.childCount > 0)
			{
				Transform child = container.GetChild(0);
				UICardViewFactory.DestroyCardView(child.GetComponent<UICardView>());
			}
			
			if (depthManageContainer != null)
			{
				depthManageContainer.ResetDepths();
			}
		}
		
		public void RefreshLayoutNextFrame(bool? clearHighlight = null)
		{
			StartCoroutine(RefreshLayout(clearHighlight));
		}
		
		/// <summary>
		/// The Unity null check stops work on a destroyed location. When clearing, the views
		/// present at the start are set highlighted, the container is repositioned, and at end of
		/// frame the same views are unhighlighted, so they all finish unhighlighted.
		/// </summary>
		public IEnumerator RefreshLayout(bool? clearHighlight = null)
		{
			if (this != null)
			{
				bool clear = clearHighlight ?? ClearHighlightOnRefresh;

				UICardView[] cards = null;
				if (clear)
				{
					cards = GetComponentsInChildren<UICardView>();
					foreach (UICardView view in cards)
					{
						view.SetHighlighted(true);
					}
				}
				
				RepositionContainer();
				yield return waitForEndOfFrame;
				
				if (clear)
				{
					foreach (UICardView view in cards)
					{
						view.SetHighlighted(false);
					}
				}
			}
		}
		
		public void ResetScrollView()
		{
			if (scrollView != null)
			{
				scrollView.ResetPosition();
				scrollView.UpdatePosition();
			}
		}
		
		/// <summary>
		/// Only sets the flag. The table or grid lays out its children on its own later update,
		/// which is why callers wait a frame before relying on the new positions.
		/// </summary>
		public void RepositionContainer()
		{
			UIWidgetContainer container = GetWidgetContainer();
			if (container != null)
			{
                if (container is UITable)
                {
                    (container as UITable).repositionNow = true;
                }
                else if (container is UIGrid)
                {
                    (container as UIGrid).repositionNow = true;
                }
			}
		}

        public UIWidgetContainer GetWidgetContainer()
        {
            if (table != null)
			{
				return table;
			}

			if (grid != null)
			{
				return grid;
			}

            return null;
        }

        /// <summary>
        /// Returns a copied array, so callers can change the container while iterating. Returns an
        /// empty list when neither container is set.
        /// </summary>
        public IEnumerable<Transform> GetContainerChildren()
        {
            if (table != null)
            {
                return table.GetChildList().ToArray();
            }

            if (grid != null)
            {
                return grid.GetChildList().ToArray();
            }

            return new List<Transform>();
        }
		private Bounds CalculateBounds(Transform cardView)
		{			
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cardView, false);
			return bounds;
		}

		/// <summary>
		/// Computes only the local x; y and z stay zero unless copied from the last view. For
		/// fixed-column tables and grids, the table or grid repositions the view later anyway.
		/// </summary>
		private Vector3 GetPositionForNextChild(Transform nextChild)
		{
			Vector3 newChildPos = Vector3.zero;
			
			//position next child
			if (table != null)
			{
                newChildPos.x += table.padding.x;

				//table with variable width columns
				if (table.transform.childCount > 0 && table.columns == 0)
				{
					UICardView lastCardView = GetOrderedCardViews().LastOrDefault();
                    if (lastCardView != null)
					{
                        Transform last = lastCardView.transform;
                        newChildPos = last.localPosition;
                        newChildPos.x += last.GetComponent<UIWidget>().width / 2f;

                        if (lastCardView.CardsUnderWidget != null && lastCardView.CardsUnderWidget.gameObject.activeSelf)
                        {
                            newChildPos.x += lastCardView.CardsUnderWidget.width;
                        }

                        newChildPos.x += table.padding.x;
					}
				}
			}

			//variable width required for width of the card
			newChildPos.x += nextChild.GetComponent<UIWidget>().width / 2f;

			//if a card has cards next to it, add their width too
			UICardView cardVew = nextChild.GetComponent<UICardView>();
            if (cardVew != null && cardVew.NextToCardLocation != null)
            {
                // Each card already next to the new one adds cellWidth plus 3. For example,
                // cellWidth 50 with 2 such views adds 106.
                newChildPos.x += (cardVew.NextToCardLocation.grid.cellWidth + 3) * cardVew.NextToCardLocation.GetOrderedCardViews().Count();
            }
			//force round number to fix 0.01f pixel issues
            newChildPos.x = Mathf.RoundToInt(newChildPos.x);
			return newChildPos;
		}

		/// <summary>
		/// Order follows the container's child list; children without a UICardView are skipped.
		/// </summary>
		public IEnumerable<UICardView> GetOrderedCardViews()
		{
			IEnumerable<Transform> children = GetContainerChildren();
			List<UICardView> cardViews = new List<UICardView>();
			foreach (Transform child in children)
			{
				UICardView view = child.GetComponent<UICardView>();
				if (view != null)
				{
					cardViews.Add(view);
				}
			}

			return cardViews;
		}

        /// <summary>
        /// Turning drops on again finds the existing handler rather than adding a second one.
        /// </summary>
        public void MakeAvailableForDrop(bool available)
        {
            if (HintPanel != null)
            {
                HintPanel.gameObject.SetActive(available);
            }
            if (depthManageContainer != null)
            {
                if (available)
                {
                    dropHandler = depthManageContainer.gameObject.AddMissingComponent<UICardLocationDropHandler>();
                }
                else if (dropHandler != null)
                {
                    Destroy(dropHandler);
                    dropHandler = null;
                }
            }
        }

        /// <summary>
        /// Applies to both the table and the grid when both are set.
        /// </summary>
        public void SetSmoothAnimation(bool smooth)
        {
            if (table != null)
            {
                table.animateSmoothly = smooth;
            }
            if (grid != null)
            {
                grid.animateSmoothly = smooth;
            }
        }
	}
}
