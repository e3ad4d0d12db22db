/*
 * Stretches the assigned widget over the whole UI root when the object is spawned. It points all
 * four anchors at the root's transform with zero offsets, so the widget's edges meet the root's
 * edges, and then reapplies them.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIAnchorWidgetToRoot : MonoBehaviour
	{
		public UIWidget widget;

		private void OnSpawned()
		{
			UIRoot root = FindObjectOfType<UIRoot>();

			// Anchor to full screen so prompts can use all the width available
            widget.topAnchor.target = root.transform;
            widget.topAnchor.relative = 1.0f;
            widget.topAnchor.absolute = 0;
            widget.bottomAnchor.target = root.transform;
            widget.bottomAnchor.relative = 0.0f;
            widget.bottomAnchor.absolute = 0;
            widget.leftAnchor.target = root.transform;
            widget.leftAnchor.relative = 0.0f;
            widget.leftAnchor.absolute = 0;
            widget.rightAnchor.target = root.transform;
            widget.rightAnchor.relative = 1.0f;
            widget.rightAnchor.absolute = 0;
            // Called after all four sides are set so the widget picks up the new anchor targets
            // together.
            widget.ResetAnchors();
		}
	}
}
