/*
 * Configures one link row in the deck browser's link popup. When the row is clicked, it opens the
 * link's URL through Application.OpenURL.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class DeckBrowserLinkPopupCell : MonoBehaviour
	{
		public UILabel Title;
		public UILabel Description;
		public UIButton TitleButton;

		[System.NonSerialized]
		private string _link;

		private void Start()
		{

		}

		private void Update()
		{

		}

		public void OnClick()
		{
			Debug.Log("Row clicked: " + name);

			if(_link != null)
			{
				Application.OpenURL(_link);
			}

		}

		public void ConfigureWithLink(DeckBrowserLink link)
		{
			// The row is named after the title, which OnClick logs.
			name = link.Title;
			// The label first grows freely so the title's natural width can be measured. Wider
			// than 530, it switches to shrinking its text inside 530, so a 700-wide title is
			// scaled down to fit.
			Title.overflowMethod = UILabel.Overflow.ResizeFreely;
			Title.text = link.Title;
			Title.ResetAndUpdateAnchors();
			int maxWidth = 530;
			if(Title.width > maxWidth)
			{
				Title.overflowMethod = UILabel.Overflow.ShrinkContent;
				Title.width = maxWidth;
				Title.ResetAndUpdateAnchors();
			}

			Description.text = link.Description;

			// Kinds that match none of the four constants use LinkDefaultColor.
			string kind = link.Kind;
			if(kind == GameConstants.LinkLettersPageKind)
			{
				TitleButton.SetDynamicColors(GameConstants.LinkLettersPageColor);
			}
			else if(kind == GameConstants.LinkWikiKind)
			{
				TitleButton.SetDynamicColors(GameConstants.LinkWikiColor);
			}
			else if(kind == GameConstants.LinkStatProjectKind)
			{
				TitleButton.SetDynamicColors(GameConstants.LinkStatProjectColor);
			}
			else if(kind == GameConstants.LinkStrategyKind)
			{
				TitleButton.SetDynamicColors(GameConstants.LinkStrategyColor);
			}
			else
			{
				TitleButton.SetDynamicColors(GameConstants.LinkDefaultColor);
			}
			TitleButton.UpdateColor(true);

			// Until this is set, _link is null and clicks only log.
			_link = link.URL;
		}
	}
}
