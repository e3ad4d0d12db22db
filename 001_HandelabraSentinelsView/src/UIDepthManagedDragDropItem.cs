/*
 * Sets a dragged NGUI item's widget depth from a container-supplied base plus a fixed offset, and
 * carries its child relative-depth units along. On drop it walks up from the surface to the
 * nearest depth-managed container with an enabled UICardLocationDropHandler. If one is found, the
 * item is stacked on top of it and its local z is zeroed; otherwise it goes back to its previous
 * parent. Grid and table layouts are then refreshed and OnDragDropEnd runs, while clone drags are
 * destroyed instead.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIDepthManagedDragDropItem : UIDragDropItem
	{
		public static int DepthOffset = 1000;
		
		public UIWidget widget;

		public int relativeDepth;

		public int SetDepth(int depth)
		{
			DebugLogger.Log("SetDepth", this);
			// Example: a base of 5 with DepthOffset 1000 puts the widget at 1005.
			widget.depth = depth + DepthOffset;

			int topDepth = depth;
			
			// Inactive children are included. Each unit places itself from widget.depth, and the
			// highest result is returned so the caller can stack the next item above it.
			var units = GetComponentsInChildren<UIWidgetRelativeDepthUnit>(true);
			foreach (var relativeUnit in units)
			{
				int newDepth = relativeUnit.SetRelativeDepth(widget.depth);
				if (newDepth > topDepth)
				{
					topDepth = newDepth;
				}
			}

			return topDepth;
		}

		protected override void OnDragDropRelease(GameObject surface)
		{
			if (!cloneOnDrag)
			{
				if (mButton != null)
				{
					mButton.isEnabled = true;
				}
				else if (mCollider != null)
				{
					mCollider.enabled = true;
				}
				else if (mCollider2D != null)
				{
					mCollider2D.enabled = true;
				}

				UIDepthManagedDragDropContainer container = null;
				if (surface != null)
				{
					Transform surfaceTransform = surface.transform;
					// A container whose handler is missing or disabled is skipped and the climb
					// continues to its ancestors. The climb ends after the root.
					while (true)
					{
						var candidate = surfaceTransform.GetComponent<UIDepthManagedDragDropContainer>();
						if (candidate != null)
						{
							var location = candidate.GetComponent<UICardLocationDropHandler>();
							if(location != null && location.enabled)
							{
								container = candidate;
								container.AddDepthManagedItemToTop(gameObject);
								Vector3 localPosition = mTrans.localPosition;
								localPosition.z = 0f;
								mTrans.localPosition = localPosition;
								break;
							}
						}
						surfaceTransform = surfaceTransform.parent;
						if (!(surfaceTransform != null))
						{
							break;
						}
					}
				}

				if (container == null)
				{
					mTrans.parent = mParent;
				}

				// mParent is refreshed so the next drag starts from the new parent, and the grid
				// and table are looked up again from it so the right layout repositions.
				mParent = mTrans.parent;
				mGrid = NGUITools.FindInParents<UIGrid>(mParent);
				mTable = NGUITools.FindInParents<UITable>(mParent);
				
				if (mDragScrollView != null)
				{
					EnableDragScrollView();
				}

				NGUITools.MarkParentAsChanged(gameObject);
				if (mTable != null)
				{
					mTable.repositionNow = true;
				}
				if (mGrid != null)
				{
					mGrid.repositionNow = true;
				}
				OnDragDropEnd();
			}
			else
			{
				NGUITools.Destroy(gameObject);
			}
		}
	}
}
