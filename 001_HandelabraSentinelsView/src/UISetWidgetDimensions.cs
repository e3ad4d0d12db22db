/*
 * Sets the widget height to UIRoot.activeHeight divided by factor, with width 0, so an
 * activeHeight of 768 and a factor of 4 give 192; a factor of 0 throws on division.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UISetWidgetDimensions : MonoBehaviour
	{
		public UIWidget widget;

		public int factor;

		private void Start()
		{
			int width = 0;
			int height = Object.FindObjectOfType<UIRoot>().activeHeight / factor;
			widget.SetDimensions(width, height);
		}
	}
}
