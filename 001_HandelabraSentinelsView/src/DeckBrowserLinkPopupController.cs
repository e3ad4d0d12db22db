/*
 * Fills the link popup's grid with one cell per link, ordered by kind. It resets the scroll
 * position after links are added and whenever the popup is enabled.
 */
using UnityEngine;
using System.Collections;

using ScrollView = UIScrollView;

using System.Linq;
using System.Collections.Generic;

namespace Handelabra.Sentinels.View
{
    public class DeckBrowserLinkPopupController : MonoBehaviour
	{
		public ScrollView ScrollView;
		public UIGrid Grid;
		public GameObject LinkPrefab;

		private void Start()
		{
			
		}

		public void PopulateLinks(IEnumerable<DeckBrowserLink> links)
		{
			ClearGrid();

			if(links != null && links.Count() > 0)
			{
				// The sort key is the kind's index in LinkKindSorting, or 100 when IndexOf gives
				// null. LINQ ordering is stable, so links of one kind keep their given order.
				var sortedLinks = from dbl in links.ToList()
					orderby GameConstants.LinkKindSorting.IndexOf(dbl.Kind) ?? 100
					select dbl;

				foreach(DeckBrowserLink link in sortedLinks)
				{
					GameObject linkObj = Grid.gameObject.AddChild(LinkPrefab);
					DeckBrowserLinkPopupCell linkCell = linkObj.GetComponent<DeckBrowserLinkPopupCell>();
					linkCell.ConfigureWithLink(link);

					UIDragScrollView dsv = linkObj.GetComponent<UIDragScrollView>();
					dsv.scrollView = ScrollView;
				}

				ResetPosition();
			}
		}

		private void ClearGrid()
		{
			Grid.transform.DestroyChildren();
		}

		public void ResetPosition()
		{
			Grid.Reposition();
			// Keeps x but sets y and z of the scroll view's position to 0 before ResetPosition
			// runs.
			ScrollView.transform.position = new Vector3(ScrollView.transform.position.x, 0);
			ScrollView.ResetPosition();
		}

		private void Update()
		{
			
		}

		private void OnEnable()
		{
			ResetPosition();
		}
			
	}
}
