/*
 * Stacks card body items vertically with NGUI anchors. Each new item is anchored to the bottom
 * marker of the item added before it, so the order of AddItem calls is the order on the card.
 * AnchorToTop chooses between stacking down from the area's top and stacking up from its bottom.
 * DespawnCardBodyItems empties the stack so the next item anchors to the area again.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UICardBodyArea : MonoBehaviour
	{
		public UIFont LabelFont;

		public UIWidget widget;
		
		/// <summary>
		/// Pixel gap between consecutive items; the first item gets none.
		/// </summary>
		public int AnchorSpacing;
		public bool AnchorToTop = true;

		public List<UICardBodyItem> items = new List<UICardBodyItem>();
		
		public void AddItem(UICardBodyItem newItem)
		{
			if(LabelFont != null)
			{
				newItem.label.bitmapFont = LabelFont;
				newItem.label.trueTypeFont = null;

				if(newItem is UIPowerCardBodyItem)
				{
					UIPowerCardBodyItem powerItem = newItem as UIPowerCardBodyItem;
					powerItem.HeaderLabel.bitmapFont = LabelFont;
					powerItem.HeaderLabel.trueTypeFont = null;
				}
			}

			if(AnchorToTop)
			{
				newItem.widget.topAnchor.target = GetAnchorForNewItem();

				// The first item's top sits on the area's top edge. Later items sit AnchorSpacing
				// below the previous item's marker.
				if(newItem.widget.topAnchor.target == transform)
				{
					newItem.widget.topAnchor.relative = 1;
					newItem.widget.topAnchor.absolute = 0;
				}
				else
				{
					newItem.widget.topAnchor.relative = 0;
					newItem.widget.topAnchor.absolute = -AnchorSpacing;
				}
			}
			else
			{
				Transform anchorToUse = GetAnchorForNewItem();
				newItem.widget.bottomAnchor.target = anchorToUse;
				// Both edges share one target, so the height stays fixed. Example: height 100 and
				// spacing 15 put a later item from 15 to 115 above the previous marker.
				newItem.widget.topAnchor.target = newItem.widget.bottomAnchor.target;

				if (anchorToUse == transform)
				{
					newItem.widget.bottomAnchor.relative = 0;
					newItem.widget.bottomAnchor.absolute = 0;

					newItem.widget.topAnchor.relative = 0;
					newItem.widget.topAnchor.absolute = newItem.widget.height;
				}
				else
				{
					newItem.widget.bottomAnchor.relative = 1;
					newItem.widget.bottomAnchor.absolute = AnchorSpacing;

					newItem.widget.topAnchor.relative = 1;
					newItem.widget.topAnchor.absolute = AnchorSpacing + newItem.widget.height;
				}
			}

			// Every item stretches across the full width of the area.
			newItem.widget.leftAnchor.target = transform;
			newItem.widget.leftAnchor.relative = 0f;

			newItem.widget.rightAnchor.target = transform;
			newItem.widget.rightAnchor.relative = 1f;

			newItem.widget.ResetAndUpdateAnchors();

			items.Add(newItem);
		}

		public Transform GetAnchorForNewItem()
		{
			if(items.Count == 0)
				return transform;

			return items[items.Count - 1].bottom;
		}

		public void DespawnCardBodyItems()
		{
			foreach (UICardBodyItem item in items)
			{
				// Destroy completes at the end of the frame, but the list is cleared at once, so
				// new items anchor to the area.
				GameObject.Destroy(item.gameObject);
			}
			items.Clear();
		}
	}
}
