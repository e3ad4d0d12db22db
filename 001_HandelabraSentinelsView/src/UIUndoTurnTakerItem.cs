/*
 * Holds the label for a turn taker's name cell in the undo grid.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIUndoTurnTakerItem : MonoBehaviour
	{
		public UILabel NameLabel;
	}
}
