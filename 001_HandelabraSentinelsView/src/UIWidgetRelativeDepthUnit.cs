/*
 * Keeps a child widget at a fixed depth distance from its drag-drop item. Initialize measures that
 * offset once from the current depths and raises the item's relativeDepth to the largest offset
 * seen. SetRelativeDepth reapplies the offset after the item's depth has changed.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	[RequireComponent(typeof(UIWidget))]
	public class UIWidgetRelativeDepthUnit : MonoBehaviour
	{
		public UIDepthManagedDragDropItem depthItem;
		public UIWidget widget;

		public int depthOffset;
		
		[System.NonSerialized]
		private bool _initialized;

		public void Awake()
		{
			if (this.widget == null)
			{
				this.widget = GetComponent<UIWidget>();
			}
		}

		public void Start()
		{
			Initialize();

		}

		public void Initialize()
		{
			if (this.widget == null)
			{
				this.widget = GetComponent<UIWidget>();
			}
			// The flag keeps the measurement to a single run when both Start and an outside caller
			// invoke Initialize.
			if (!_initialized)
			{
				_initialized = true;
				if (depthItem == null)
				{
					depthItem = NGUITools.FindInParents<UIDepthManagedDragDropItem>(gameObject);
				}

				if (widget != null && depthItem != null && depthItem.widget != null)
				{
					// Example: a widget depth of 12 under an item widget at 10 gives an offset of
					// 2.
					depthOffset = widget.depth - depthItem.widget.depth;
					if (depthOffset > depthItem.relativeDepth)
					{
						depthItem.relativeDepth = depthOffset;
						if (depthItem.relativeDepth > 100)
						{
							Debug.LogError("Relative depth greater than 100", this);
						}
					}
				}
			}
		}

		public int SetRelativeDepth(int depth)
		{
			if (widget != null)
			{
				if (depthItem != null)
				{
					// The depth argument is ignored; the item's current widget depth is read
					// instead, which SetDepth has just assigned.
					widget.depth = depthItem.widget.depth + depthOffset;
					return widget.depth;
				}
				else
				{
					Debug.LogWarning("DepthItem is null.", this);
				}
			}
			else
			{
				Debug.LogError("Widget is null for: " + this.gameObject.name, this);
			}

			// On failure 0 is returned. SetDepth takes the maximum, so this only counts when its
			// base depth is below 0.
			return 0;
		}
	}
}
