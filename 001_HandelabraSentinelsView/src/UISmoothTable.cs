using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Table can be used to arrange widgets in either a horizontal, vertical, or grid pattern.
	/// </summary>

	public class UISmoothTable : UITable
	{
		/// <summary>
		/// When false, or outside play mode, children jump to their slots instead of springing.
		/// </summary>
		public bool animateSmoothly = true;
		public float BaseYOffset = 0;

		/// <summary>
		/// Recalculate the position of all elements within the table, sorting them alphabetically if necessary.
		/// </summary>

		public override void Reposition()
		{
			// Init runs lazily the first time the active table is repositioned in play mode.
			if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this)) Init();
			mReposition = false;

			List<Transform> ch = GetChildList();

			if (ch.Count > 0)
			{
				RepositionVariableSizeSmooth(ch);
			}

			if (keepWithinPanel && mPanel != null)
			{
				mPanel.ConstrainTargetToBounds(transform, true);
				UIScrollView drag = mPanel.GetComponent<UIScrollView>();
				if (drag != null) drag.UpdateScrollbars(true);
			}
			if (onReposition != null) onReposition();
		}

		/// <summary>
		/// Lays children left to right with variable widths, wrapping to a new row when the
		/// widget's width or the column count is exceeded.
		/// </summary>
		protected void RepositionVariableSizeSmooth (List<Transform> children)
		{
			// create a list of objects that to hide during reposition
		    List<UIIgnoreOnReposition> hiddenIIORs = new List<UIIgnoreOnReposition>();

	        for (int i = 0, imax = children.Count; i < imax; ++i)
	        {
	            // Ignored children are deactivated so bounds skip them, then all are restored at
	            // the end.
	            UIIgnoreOnReposition[] iiors = children[i].GetComponentsInChildren<UIIgnoreOnReposition>();
	            foreach (var iior in iiors)
	            {
	                hiddenIIORs.Add(iior);
	                iior.gameObject.SetActive(false);
	            }
	        }

			// set a floating max width for table restriction
			float maxWidthFloat = float.MaxValue;

			UIWidget thisWidget = GetComponent<UIWidget>();
			if (thisWidget != null)
			{
				// Without a UIWidget the width is unlimited, so only the column count forces a
				// wrap.
				maxWidthFloat = thisWidget.width;
			}

			int cellIndex = 0;
			int maxColumn = 0;
			float cursorX=0;
			float cursorY = BaseYOffset;
			//for each child in the list
			for (int i = 0, imax = children.Count; i < imax; ++i)
			{
				Transform t = children[i];
				
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
				Vector3 scale = t.localScale;
				b.min = Vector3.Scale(b.min, scale);
				b.max = Vector3.Scale(b.max, scale);
				UIWidget itemWidget = t.GetComponent<UIWidget>();

				// Each child must have a UIWidget; width comes from it, while bounds only decide
				// wrapping and row height.
				int tempWidgetWidth = itemWidget.width;

				float tempWidgetNextToWidth = 0;
				float tempWidgetUnderWidth = 0;

			    UICardView cardView = t.GetComponent<UICardView>();
			    if (cardView != null)
			    {
					if (cardView.NextToCardLocation != null)
					{
						var nextToCardViews = cardView.NextToCardLocation.GetOrderedCardViews();
						// Space for attached cards is reserved left of this card: count times
						// (cell width + 3); e.g. 2 cards at 60 reserve 126.
						tempWidgetNextToWidth = nextToCardViews.Count() * (cardView.NextToCardLocation.grid.cellWidth + 3f);
					}

					if (cardView.CardsUnderWidget != null && cardView.CardsUnderWidget.gameObject.activeSelf)
					{
						tempWidgetUnderWidth = cardView.CardsUnderWidget.width;
					}
			    }

				// initialize the cursor position to the beginning of the list
				if(cellIndex==0 && maxColumn==0 && columns>0)
				{
					// First row start is offset by padding and bounds; tables growing downward
					// start below the base offset.
					cursorY=BaseYOffset+padding.y + (b.extents.y - b.center.y);
					if(direction==Direction.Down)
					{
						cursorY=BaseYOffset-padding.y;
					}
				}

				//check if we can fit in the remaining row
				// Stop if we exceeded progress width so far.
				if (columns > 0 && ((cursorX + b.size.x + padding.x > maxWidthFloat) || (maxColumn >= columns)))
				{
					// If on first column, stretch
					if (maxColumn == 0){
						// A card too wide for an empty row is pinned against the right edge
						// instead of wrapping.
						cursorX = maxWidthFloat - b.size.x;
					}
					else {
						//wrap back to the left
						maxColumn=0;
						cellIndex++;
						cursorX = padding.x;

						if(direction==Direction.Down)
						{
							// Row step is padding plus this child's height, so mixed heights can
							// give uneven rows.
							cursorY-=(padding.y + b.size.y);
						}
						else
						{
							cursorY+=(padding.y + b.size.y);
						}
					}
				}
				// If first column in the row, then don't pad
				else if(maxColumn==0) 
				{
					cursorX = padding.x;
				} 

				cursorX += (padding.x + (tempWidgetWidth/2f) +tempWidgetNextToWidth);
				// Rounded to whole pixels to keep NGUI widgets crisp.
				cursorX = Mathf.RoundToInt(cursorX);
				//place the current child in the current cell with the given offsets
				Vector3 pos = t.localPosition;
				pos.x = cursorX;
				pos.y = cursorY;
				
				if (animateSmoothly && Application.isPlaying)
				{
					SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
				}
				else
				{
					t.localPosition = pos;
				}
				
				// before we move to the next widget, move cursor by this widget's oppositeSide
				cursorX += padding.x + (tempWidgetWidth/2f) + tempWidgetUnderWidth;
				maxColumn++;
			}

		    foreach (var iior in hiddenIIORs)
		    {
	            iior.gameObject.SetActive(true);
		    }
		}
	}
}
