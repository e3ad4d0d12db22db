/*
 * Shows help pages by creating a per-page prefab from Resources and laying it out for landscape or
 * portrait. Awake builds the data model from the JSON asset for the current orientation, so no
 * navigation method can work before Awake has run. Each ShowPage call destroys the previous page
 * object and portrait spacer, loads the new prefab and translates every label. It then anchors the
 * page to the page sprite in landscape, or places it in a scroll view with a trailing spacer in
 * portrait. ShowIndexPage hides the page and shows the section navigation list.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Handelabra.Sentinels.View
{
	public class HelpPanel : MonoBehaviour
	{
		public TextAsset HelpDataFile;
		public TextAsset PortraitHelpDataFile;

		public UISprite PageSprite;
		public UILabel CategoryLabel;
		public UIWidget NavigationContainer;

		public TopMenuPanelPortraitController TopMenuPanel;
		public UIScrollView ScrollView;
		public UIPanel BottomNavigationPanel;
		public UIWidget Spacer;
		public UIButton PlayTutorialButton;


		[NonSerialized]
		private HelpDataModel _dataModel;

		[NonSerialized]
		private HelpPage _currentPage;

		[NonSerialized]
		private GameObject _helpObject;

		[NonSerialized]
		private LocalizerHelper _localizer;

		/// <summary>
		/// These are absolute offsets for the page widget's four edges in landscape, measured from
		/// the default page sprite.
		/// </summary>
		public int paddingXLeft = 24;
		public int paddingXRight = -24;
		public int paddingYTop = 42;
		public int paddingYBottom = -82;

		/// <summary>
		/// In portrait, ShowPage clones a spacer under the scroll view, and the next ShowPage
		/// destroys it.
		/// </summary>
		[NonSerialized]
		private UIWidget _bottomSpacer;


		private void Awake()
		{
			var dataFile = GameConstants.IsPortrait ? PortraitHelpDataFile : HelpDataFile;
			_dataModel = new HelpDataModel(dataFile.text);
			_localizer = new LocalizerHelper("Help");
			if (TopMenuPanel != null)
			{
				// The top menu's extra button returns to the index.
				TopMenuPanel.ExtraButtonClicked += ShowIndexPage;
			}
		}

		private void Start()
		{
			if (PlayTutorialButton != null)
			{
				// Hide the tutorial button during gameplay.
				if (UIGameView.Instance != null)
				{
					PlayTutorialButton.gameObject.SetActive(false);
				}
			}
		}

		private void ShowPage(HelpPage page)
		{
			Analytics.LogHelpPanelShowPage(page);

			if (_bottomSpacer != null)
			{
				Destroy(_bottomSpacer.gameObject);
				_bottomSpacer = null;
			}

			// Takes the first UISprite on this object or its children. In landscape that sprite is
			// the page's parent and anchor target.
			var defaultPageSprite = GetComponentInChildren<UISprite>();

			if (CategoryLabel != null)
			{
				CategoryLabel.text = page.Section.Title;
			}

			if (_helpObject != null)
			{
				Destroy(_helpObject);
				_helpObject = null;
			}

			// For example, section "basics" with page "turn" loads "Help/help_basics_turn", or
			// "HelpPortrait/help_basics_turn" in portrait.
			var prefabName = "help_" + page.Section.Identifier + "_" + page.Identifier;
			Debug.Log("ShowPage: " + prefabName);

			var helpPath = GameConstants.IsPortrait ? "HelpPortrait/" : "Help/";

			var helpPrefab = Resources.Load(helpPath + prefabName) as GameObject;
				
			// If no prefab is found, the old page has still been cleared and _currentPage still
			// moves on, so the panel shows no page content.
			if (helpPrefab != null)
			{
				var holderObject = GameConstants.IsPortrait ? ScrollView.gameObject : defaultPageSprite.gameObject;

				_helpObject = NGUITools.AddChild(holderObject, helpPrefab);
				_helpObject.SetActive(true);
				_helpObject.transform.localPosition = Vector3.zero;
				_helpObject.transform.localScale = Vector3.one;

				var labels = _helpObject.GetComponentsInChildren<UILabel>(true);
				foreach (var label in labels)
				{
					var translation = _localizer.Translate(label.text);
					// A label keeps its prefab text when the localizer returns null or empty. That
					// prefab text is also the key used for the lookup.
					if (translation != null && translation != string.Empty)
					{
						label.text = translation;
					}
				}

				var widget = _helpObject.GetComponent<UIWidget>();

				if (GameConstants.IsLandscape)
				{
					widget.leftAnchor.target = defaultPageSprite.transform;
					widget.leftAnchor.absolute = paddingXLeft;

					widget.rightAnchor.target = defaultPageSprite.transform;
					widget.rightAnchor.absolute = paddingXRight;

					widget.topAnchor.target = defaultPageSprite.transform;
					widget.topAnchor.absolute = paddingYTop;

					widget.bottomAnchor.target = defaultPageSprite.transform;
					widget.bottomAnchor.absolute = paddingYBottom;

					// Applies the new anchor targets at once, so the page fills the sprite inset
					// by the padding values.
					widget.ResetAndUpdateAnchors();
				}
				else
				{
					if (Spacer != null && ScrollView != null)
					{
						var spacerObject = NGUITools.AddChild(ScrollView.gameObject, Spacer.gameObject);
						_bottomSpacer = spacerObject.GetComponent<UIWidget>();

						// Both anchors use relative 0 on the page object, so the spacer's top sits
						// at the page's bottom and its bottom sits Spacer.height lower. For
						// example, a height of 100 extends the scrollable area 100 units below the
						// page.
						_bottomSpacer.SetAnchor(_helpObject);
						_bottomSpacer.bottomAnchor.relative = 0f;
						_bottomSpacer.bottomAnchor.absolute = -Spacer.height;
						_bottomSpacer.topAnchor.relative = 0f;
						_bottomSpacer.topAnchor.absolute = 0;
						_bottomSpacer.ResetAndUpdateAnchors();
					}
						

					if (NavigationContainer != null)
					{
						NavigationContainer.gameObject.SetActive(false);

						if (TopMenuPanel != null)
						{
							TopMenuPanel.SetMenuTitle(page.Section.Title);
							TopMenuPanel.ShowExtraButtonNow(true);
						}
					}

					if (BottomNavigationPanel != null)
					{
					   	BottomNavigationPanel.gameObject.SetActive(true);
					}
					// Returns the scroll view to its start position for the new page.
					ScrollView.ResetPosition();
				}
			}

			_currentPage = page;
		}

		public void ShowNextPage()
		{
			// _currentPage is null until some page has been shown, so next and previous need an
			// earlier ShowPage.
			var nextPage = _dataModel.FindNextPage(_currentPage);
			ShowPage(nextPage);
		}
			
		public void ShowPreviousPage()
		{
			var previousPage = _dataModel.FindPreviousPage(_currentPage);
			ShowPage(previousPage);
		}

		public void ShowIndexPage()
		{
			// Does nothing when no navigation container is assigned.
			if (NavigationContainer != null)
			{
				if (_helpObject != null)
				{
					_helpObject.SetActive(false);
				}
				if (BottomNavigationPanel != null)
				{
					BottomNavigationPanel.gameObject.SetActive(false);
				}
				if (TopMenuPanel != null)
				{
					TopMenuPanel.SetMenuTitle("How To Play");
					TopMenuPanel.ShowExtraButtonNow(false);
				}
				NavigationContainer.gameObject.SetActive(true);
			}
		}

		public void ShowFirstPage()
		{
			var firstSection = _dataModel.Sections.First();
			var firstPage = firstSection.Pages.First();
			ShowPage(firstPage);
		}

		public void ShowPage(string sectionId, string pageId)
		{
			// Takes the first section and the first page whose identifiers match. If either lookup
			// fails, the failure is logged and the current page stays as it was.
			var section = _dataModel.Sections.FirstOrDefault(s => s.Identifier == sectionId);
			if (section != null)
			{
				var page = section.Pages.FirstOrDefault(p => p.Identifier == pageId);
				if (page != null)
				{
					ShowPage(page);
				}
				else
				{
					Debug.LogError("Could not find page " + pageId);
				}
			}
			else
			{
				Debug.LogError("Could not find section " + sectionId);
			}
		}

		public void ShowSection(string sectionId)
		{
			var section = _dataModel.Sections.FirstOrDefault(s => s.Identifier == sectionId);
			if (section != null)
			{
				var page = section.Pages.FirstOrDefault();
				if (page != null)
				{
					ShowPage(page);
				}
				else
				{
					Debug.LogError("Could not find page");
				}
			}
			else
			{
				Debug.LogError("Could not find section " + sectionId);
			}
		}
	}
}
