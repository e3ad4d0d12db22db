/*
 * Sorts hand card views by card identifier alone, breaking ties by each card's index in its
 * owner's full card list, and ignores the base table's location and play-order rules.
 */
using UnityEngine;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	public class UIHandTable : UICardLocationTable
	{
		protected override void Sort(List<Transform> list)
		{
			list.Sort(delegate(Transform x, Transform y)
			{
				UICardView xCard = x.GetComponent<UICardView>();
				UICardView yCard = y.GetComponent<UICardView>();

				// A child whose view has no card sorts after one whose view has a card.
				if (xCard == null && yCard == null) return 0;
				if (xCard == null) return 1;
				if (yCard == null) return -1;
				if (xCard.Card == null && yCard.Card == null) return 0;
				if (xCard.Card == null) return 1;
				if (yCard.Card == null) return -1;

                // String CompareTo follows the current culture's ordering.
                int result = xCard.Card.Identifier.CompareTo(yCard.Card.Identifier);

                if (result == 0)
                {
                    // Value requires both cards to appear in the owner's list.
                    IEnumerable<Card> ycards = xCard.Card.Owner.GetAllCards();
                    int xCardIndex = ycards.IndexOf(xCard.Card).Value;
                    int yCardIndex = ycards.IndexOf(yCard.Card).Value;

                    return xCardIndex.CompareTo(yCardIndex);
                }

                return result;
			});
		}
	}
}
