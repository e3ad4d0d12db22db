/*
 * Keeps two running depth counters for items dropped into a drag-drop container. Each added item
 * is reparented under reparentTarget (or the container itself) and asked to take the current top
 * or bottom depth. Awake snapshots the inspector values so ResetDepths can restore them.
 */
using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIDepthManagedDragDropContainer : UIDragDropContainer
	{

		public int topDepth;
		public int bottomDepth;
		
		[NonSerialized]
		private int startingTopDepth;
		[NonSerialized]
		private int startingBottomDepth;

		private void Awake()
		{
			startingTopDepth = topDepth;
			startingBottomDepth = bottomDepth;
		}

		internal void ResetDepths()
		{
			topDepth = startingTopDepth;
			bottomDepth = startingBottomDepth;
		}

		internal void AddDepthManagedItemToTop(GameObject gameObject)
		{
			DebugLogger.Log("Reparent target: " + reparentTarget, this);
			// Get the new parent for this transform
			gameObject.transform.parent = reparentTarget != null ? reparentTarget : transform;

			var cardView = gameObject.GetComponent<UIDepthManagedDragDropItem>();
			if(cardView != null)
			{
				// SetDepth returns the highest depth reached by the item's widget base or its
				// child units, and the +1 moves topDepth just past it. Example: topDepth 5 with no
				// child units returns 5, so topDepth becomes 6.
				topDepth = cardView.SetDepth(topDepth) + 1;
			}
			else
			{
				Debug.LogError("UIDepthManagedDragDropItem not found.");
			}
		}

		internal void AddDepthManagedItemToBottom(GameObject gameObject)
		{
			DebugLogger.Log("Reparent target: " + reparentTarget, this);
			// Get the new parent for this transform
			gameObject.transform.parent = reparentTarget != null ? reparentTarget : transform;

			var cardView = gameObject.GetComponent<UIDepthManagedDragDropItem>();
			if(cardView != null)
			{
				// Unlike the top path there is no +1, so with no child depth units bottomDepth
				// stays unchanged and the next bottom item gets the same base.
				bottomDepth = cardView.SetDepth(bottomDepth);
			}
			else
			{
				Debug.LogError("UIDepthManagedDragDropItem not found.");
			}
		}

	}
}
