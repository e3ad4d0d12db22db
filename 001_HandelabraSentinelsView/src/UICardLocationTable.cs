/*
 * Orders a table's child card views before UISmoothTable lays them out. Awake picks padding by
 * whether the table has columns. Sort compares children by their UICardView's Card: by identifier
 * when ForceSortByIdentifier is set, and otherwise by position within a shared location, play
 * order or identifier. Children with no view or no card go after those that have one.
 */
using UnityEngine;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	public class UICardLocationTable : UISmoothTable
	{
	    public bool ForceSortByIdentifier = false;

		/// <summary>
		/// With columns 0 the padding is 4 horizontally and none vertically; otherwise it is 5 on
		/// both axes.
		/// </summary>
		void Awake()
		{
			if (columns == 0)
			{
				padding = new Vector2(4f, 0);
			}
			else
			{
				padding = new Vector2(5f, 5f);
			}
		}

		protected override void Sort(List<Transform> list)
		{
			list.Sort(delegate(Transform x, Transform y)
			{
				if (x == y) return 0;

				UICardView xCard = x.GetComponent<UICardView>();
				UICardView yCard = y.GetComponent<UICardView>();

				if (xCard != null && xCard.Card != null && yCard != null && yCard.Card != null)
				{
					if (ForceSortByIdentifier)
					{
						// Equal identifiers fall back to each card's index in its owner's full
						// card list; IndexOf(...).Value requires both cards to be in that list.
						int result = xCard.Card.Identifier.CompareTo(yCard.Card.Identifier);

                        if (result == 0)
                        {
                            IEnumerable<Card> ycards = xCard.Card.Owner.GetAllCards();
                            int xIndex = ycards.IndexOf(xCard.Card).Value;
                            int yIndex = ycards.IndexOf(yCard.Card).Value;

                            return xIndex.CompareTo(yIndex);
                        }

                        return result;
					}

                    // Cards in the same location are ordered by their index there unless a rule
                    // below applies.
                    if (xCard.Card.Location == yCard.Card.Location)
                    {
                        int xCardIndex = xCard.Card.Location.Cards.IndexOf(xCard.Card).Value;
                        int yCardIndex = yCard.Card.Location.Cards.IndexOf(yCard.Card).Value;

                        // Hand, deck and under-card piles show identifier order, not pile order.
                        if (xCard.Card.IsInHand || xCard.Card.IsInDeck || xCard.Card.IsUnderCard)
                        {
                            if (xCard.Card.IsUnderCard && xCard.Card.Location.OwnerCard.Identifier == "ResurrectionRitual")
                            {
                                // invert order so the card on top appears above in the shown grid
                                return yCardIndex.CompareTo(xCardIndex);
                            }

                            int result = xCard.Card.Identifier.CompareTo(yCard.Card.Identifier);

                            if (result == 0)
                            {
                                IEnumerable<Card> ycards = xCard.Card.Owner.GetAllCards();
                                xCardIndex = ycards.IndexOf(xCard.Card).Value;
                                yCardIndex = ycards.IndexOf(yCard.Card).Value;

                                result = xCardIndex.CompareTo(yCardIndex);
                            }

                            return result;
                        }

						// For example, trash indices 0 and 2 compare as 2 before 0.
						if (xCard.Card.IsInTrash)
						{
							// invert order so that trash piles are sorted with most recently added first
							return yCardIndex.CompareTo(xCardIndex);
						}

						// In-play cards use PlayIndex only when both have one; otherwise they fall
						// through to location index.
						if (xCard.Card.IsInPlay)
						{
							if (xCard.Card.PlayIndex != null && yCard.Card.PlayIndex != null)
								return xCard.Card.PlayIndex.Value.CompareTo(yCard.Card.PlayIndex.Value);
						}

						return xCardIndex.CompareTo(yCardIndex);
                    }
                    else
                    {
                        // Across locations, a card with a PlayIndex comes before one without, and
                        // two cards without one are ordered by identifier.
                        if (xCard.Card.PlayIndex != null && yCard.Card.PlayIndex != null)
							return xCard.Card.PlayIndex.Value.CompareTo(yCard.Card.PlayIndex.Value);

                        if (xCard.Card.PlayIndex != null)
                            return -1;
                        if (yCard.Card.PlayIndex != null)
                            return 1;

                        return xCard.Card.Identifier.CompareTo(yCard.Card.Identifier);
                    }
                }
				else
				{
					// Two children both lacking a card compare equal.
					if ((xCard == null || xCard.Card == null) && (yCard != null && yCard.Card != null))
					{
						return 1;
					}

					if ((yCard == null || yCard.Card == null) && (xCard != null && xCard.Card != null))
					{
						return -1;
					}

					return 0;
				}
			});
		}
	}
}
