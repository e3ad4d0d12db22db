/*
 * Holds the decks chosen from an AvailableDecksArea in a horizontal grid, shrinking cell width as
 * more are added and letting cards swap places with animated moves. AvailableDecksArea moves views
 * in through AddItem and reads the choice back through the Selected properties. Changes set
 * NeedReposition; Update turns that into one grid layout per frame, and OnGridReposition runs
 * after each layout to return stray views, set drag rules and resize cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
namespace Handelabra.Sentinels.View
{
	public class DeckSelectionArea: MonoBehaviour
	{
		public UIGrid Grid;
		public AvailableDecksArea SourceArea;
		public int MaxItems;
		public float BaseGridWidth = 130f;
		public UIDepthManagedDragDropContainer depthManageContainer;
		public UICardLocationDropHandler dropHandler;
		public bool NeedReposition;
		public UILabel TitleLabel;

		/// <summary>
		/// Child names are the owner identifiers given by AvailableDecksArea.AddCards, in grid
		/// child order.
		/// </summary>
		public IEnumerable<string> SelectedIdentifiers
		{
			get
			{
				List<string> output = new List<string>();
				foreach (Transform child in Grid.GetChildList())
				{
					output.Add(child.name);
				}
				return output;
			}
		}

		public IEnumerable<Card> SelectedCards
		{
			get
			{
				List<Card> output = new List<Card>();
				foreach (Transform child in Grid.GetChildList())
				{
					UICardView cv = child.GetComponent<UICardView>();
					output.Add(cv.Card);
				}
				return output;
			}
		}

		public IEnumerable<GameSetupCardView> SelectedGameSetupCardViews
		{
			get
			{
				return Grid.GetChildList().ToArray().Select(t => t.GetComponent<GameSetupCardView>());
			}
		}

		private void Start()
		{
			Grid.onReposition += OnGridReposition;
		}
		void Update()
		{
			if (NeedReposition)
			{
				Grid.repositionNow = true;
				NeedReposition = false;
			}
		}

		/// <summary>
		/// Views whose card is not in SourceArea.AvailableCards are offered to the selection areas
		/// of SourceArea.OtherAreas, first taker wins.
		/// </summary>
		private void OnGridReposition()
		{
			List<Transform> children = this.Grid.GetChildList();

			if (children.Count > 0)
			{
				IEnumerable<UICardView> views = children.ToArray().Select(t => t.GetComponent<UICardView>());
				// Do a sanity check to make sure there's no incorrect view
				IEnumerable<UICardView> wrongViews = views.Where(v => !SourceArea.AvailableCards.Contains(v.Card));
				foreach (UICardView wr in wrongViews)
				{
					Debug.Log("Found wrong view in selection area: " + wr);
					foreach (AvailableDecksArea area in SourceArea.OtherAreas)
					{
						if (area.SelectionArea.ReturnCardView(wr))
						{
							Debug.Log("Returned view!");
							NeedReposition = true;
							break;
						}
					}
				}
			}

			children = this.Grid.GetChildList();
			foreach (Transform child in children)
			{
				UIDragDropItem d = child.GetComponent<UIDragDropItem>();
				// Selected cards may be dragged in any direction, unlike in the table.
				d.restriction = UIDragDropItem.Restriction.None;

				UIShowFullCard s = child.GetComponent<UIShowFullCard>();
				s.ContextCardViews = children.ToArray().Select(x => x.GetComponent<UICardView>());
			}

			// Auto resize cards if there is too many in selection area
			float newWidth;
			if (children.Count == 0)
			{
				newWidth = BaseGridWidth;
			}
			else
			{
				newWidth = BaseGridWidth * ((float)MaxItems / (float)children.Count);
			}

			if (newWidth != Grid.cellWidth)
			{
				Grid.cellWidth = newWidth;
				NeedReposition = true;
			}
		}

		//returns the card view to this area if its card belongs to the source area
		public bool ReturnCardView(UICardView cardView)
		{
			if (SourceArea.AvailableCards.Contains(cardView.Card))
			{
				AddItem(cardView.transform);
				return true;
			}
			return false; // could not return card view
		}

		//moves the card to the selection field
		public void AddItem(Transform item)
		{
			item.parent =  this.Grid.transform;
			NGUITools.MarkParentAsChanged(item.gameObject);

			if (depthManageContainer != null)
			{
				depthManageContainer.AddDepthManagedItemToTop(item.gameObject);
			}

			// In portrait, AvailableDecksArea disables dragging; it is turned back on here only
			// for hero and villain team cards.
			if (GameConstants.IsPortrait)
			{
				UICardView cardView = item.GetComponent<UICardView>();
				if (cardView != null && cardView.Card != null)
				{
					if (cardView.Card.IsHero || cardView.Card.IsVillainTeam)
					{
						item.GetComponent<UIDepthManagedDragDropItem>().enabled = true;
					}
				}
			}

			NeedReposition = true;
		}

		//determines whether a card can move or not (if it's goin' over, it's over)
		public bool CanMoveItem(Transform item, int direction)
		{
			var ordered = this.Grid.GetChildList().OrderBy(t => t.localPosition.x);
			if (ordered != null)
			{
				if (ordered.IndexOf(item) != null)
				{
					int index = ordered.IndexOf(item).Value;
					
					return direction == -1 && index > 0 || direction == 1 && index < ordered.Count() - 1;
				}
			}
			return false;
		}

		//swaps the item with its horizontal neighbour in the given direction
		public void MoveItem(Transform item, int direction, EventDelegate swapFinished)
		{
			var ordered = this.Grid.GetChildList().OrderBy(t => t.localPosition.x);
			if (ordered != null)
			{
				if (ordered.IndexOf(item) != null)
				{
					int index = ordered.IndexOf(item).Value;
					if (direction == -1 && index > 0 ||
						direction == 1 && index < ordered.Count() - 1)
					{
						Transform swappedItem = ordered.ElementAt(index + direction);
						if (swappedItem != null)
						{
							NGUITools.AddMissingComponent<TweenPosition>(item.gameObject);
							NGUITools.AddMissingComponent<TweenPosition>(swappedItem.gameObject);
							float itemX = item.transform.localPosition.x;
							float swappedItemX = swappedItem.transform.localPosition.x;
							Vector3 destPosition = new Vector3(swappedItemX, item.transform.localPosition.y, item.transform.localPosition.z);
							Vector3 srcPosition = new Vector3(itemX, swappedItem.transform.localPosition.y, swappedItem.transform.localPosition.z);
							TweenPosition.Begin(item.gameObject, 0.15f, destPosition).AddOnFinished(swapFinished);
							TweenPosition.Begin(swappedItem.gameObject, 0.15f, srcPosition);
						}
					}
				}
			}
		}
	}
}
