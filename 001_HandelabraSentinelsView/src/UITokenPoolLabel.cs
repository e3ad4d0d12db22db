/*
 * Shows a card's token pool value in a label and rewrites it every frame. Start looks the pool up
 * once by PoolIdentifier on Card, or on CardView's card when Card is null, so Card must be set
 * before Start. If no pool is found, the object is deactivated.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UITokenPoolLabel : MonoBehaviour
	{
		public UICardView CardView;
		public UILabel Label;
		public string PoolIdentifier;

        public bool HideWhenEmpty;
        public UIWidget Widget;

		[System.NonSerialized]
		public Card Card;
		
		[System.NonSerialized]
		private TokenPool _pool;
		
		private void Start()
		{
			var card = Card;
			if (card == null && CardView != null)
			{
				card = CardView.Card;
			}
			if (card != null)
			{
				_pool = card.FindTokenPool(PoolIdentifier);
			}
			if (_pool == null)
			{
				this.gameObject.SetActive(false);
			}
		}
		
		private void Update()
		{
			if (_pool != null)
			{
				Label.text = _pool.CurrentValue.ToString();
                if (HideWhenEmpty && Widget != null)
                {
                    // Zero or negative values make the widget transparent instead of deactivating
                    // it, so Update keeps running.
                    Widget.alpha = _pool.CurrentValue > 0 ? 1 : 0;
                }
			}
		}
	}
}
