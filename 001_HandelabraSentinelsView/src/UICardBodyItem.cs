/*
 * Holds a card body's widget references and lets the label's anchors update every frame until the
 * second LateUpdate. On that frame it switches them to OnEnable and resets them once.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UICardBodyItem : MonoBehaviour 
	{
		public UIWidget widget;
		public Transform bottom;
		public UILabel label;
		
		/// <summary>
		/// Starts at 1, so the first LateUpdate only decrements it and the second one does the
		/// switch.
		/// </summary>
		private int _anchorCountdown = 1;

		public void Start()
		{
		}
		
		private void LateUpdate()
		{
			if (label != null && label.updateAnchors == UIRect.AnchorUpdate.OnUpdate)
			{
				if (_anchorCountdown <= 0)
				{
					label.updateAnchors = UIRect.AnchorUpdate.OnEnable;
					label.ResetAndUpdateAnchors();
				}
				else
				{
					--_anchorCountdown;
				}
			}
		}
	}
}
