/*
 * A card body item that also holds a header label reference.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIPowerCardBodyItem : UICardBodyItem 
	{
		public UILabel HeaderLabel;
	}
}
