/*
 * Decides whether to offer a promotional panel for one expansion, and sets it up either to open
 * the in-game store or to download a season pass update. The public ShowProductInfo runs the
 * private check for a fixed expansion identifier. Only when that check reports something to show
 * does it turn the panel on, remember the identifier and log analytics. The check writes a shown
 * flag to PlayerPrefs, picks the button action and analytics context, and may store a product to
 * download. Update then copies download status into the status label and hides the panel once that
 * expansion reports as downloaded.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Handelabra.Sentinels.View
{
	public class ExpansionInfoPanel : MonoBehaviour
	{
		public UILabel TitleLabel;
		public UILabel YesButtonLabel;
		public UITexture BackgroundTexture;
		public UIButton YesButton;
		public UIButton NoButton;
		public UILabel StatusLabel;
		public UILabel SubtitleLabel;

		[NonSerialized]
		private Product _downloadProduct;

		[NonSerialized]
		private string _showingProductIdentifier;

		[NonSerialized]
		private string _analyticsContext;

		/// <summary>
		/// These flags force the panel to show and keep it open after a download. Both start false
		/// and nothing shown here sets them.
		/// </summary>
		private bool _debugShowNew = false;
		private bool _debugShowUpdate = false;

		private void Update()
		{
			// Status is refreshed every frame, but only while the status label is visible and a
			// download product was found. DownloadUpdate is what turns the status label on.
			if (StatusLabel.gameObject.activeSelf && _downloadProduct != null)
			{
			
				var status = DLCManager.GetStatusForProduct(_downloadProduct.Identifier);
				// When the status is empty, the label shows the DLC initialize error if there is
				// one. Otherwise it shows the same placeholder text that DownloadUpdate sets.
				if (string.IsNullOrEmpty(status))
				{
					if (!string.IsNullOrEmpty(DLCManager.InitializeErrorMessage))
					{
						status = DLCManager.InitializeErrorMessage;
					}
					else
					{
						status = "Restoring purchases...";
					}
				}
				StatusLabel.text = status;

			}

			if (_showingProductIdentifier != null && DLCHelper.IsProductDownloaded(_showingProductIdentifier))
			{
				// While either debug flag is on, the panel is not closed when the download
				// completes.
				if (!_debugShowNew && !_debugShowUpdate)
				{
					Debug.Log("Download complete!");
					gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The panel is activated only after the private check has configured it, so an inactive
		/// panel means nothing needed showing.
		/// </summary>
		public bool ShowProductInfo()
		{
			var productIdentifier = "VillainsOfTheMultiverse";
			if (ShowProductInfo(productIdentifier))
			{
				gameObject.SetActive(true);
				_showingProductIdentifier = productIdentifier;

				TitleLabel.text = "Villains of the Multiverse is now available!";
				ResourceHelper.LoadDLCStoreBackgroundTexture(BackgroundTexture, productIdentifier);

				Analytics.LogExpansionInfoShown(_showingProductIdentifier, _analyticsContext);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when at least one branch configured the panel. The shown key is set before
		/// either branch is tested, so an expansion that matches neither branch is not checked
		/// again unless a debug flag is on.
		/// </summary>
		private bool ShowProductInfo(string productIdentifier)
		{
			var showed = false;

			var alreadyShownKey = productIdentifier + GameConstants.ExpansionInfoHasBeenShownKeySuffix;
			if (_debugShowNew || _debugShowUpdate || !PlayerPrefsX.GetBool(alreadyShownKey))
			{
				Debug.Log("Checking to see if we should show info for " + productIdentifier);

				PlayerPrefsX.SetBool(alreadyShownKey, true);

				var hasPastGames = GameSerializer.HasPastGames();
				var isPurchased = DLCHelper.IsExpansionPurchased(productIdentifier);

				Debug.Log("hasPastGames = " + hasPastGames + ", isPurchased = " + isPurchased);

				// Show message telling users to get expansion packs if they've
				// played before but don't own this expansion.
				if (_debugShowNew || (!isPurchased && hasPastGames))
				{
					showed = true;
					_analyticsContext = "GetExpansionPacks";
					YesButtonLabel.text = "get expansion packs";
					YesButton.onClick.Add(new EventDelegate(this, "GetExpansionPacks"));

					// Adds a re-download prompt when any available, purchased product bundles at
					// least one expansion.
					var hasDownloadablePacks = DLCHelper.ProductDataModel.AllProducts.Any(p => p.Available && p.ExpansionIdentifiers.Count() >= 1 && DLCHelper.IsProductPurchased(p));
					if (hasDownloadablePacks)
					{
						SubtitleLabel.text = "Please re-download your expansion packs to get updated content.";
					}
				}

				// Normally exactly one of the two branches can run, since one needs isPurchased
				// false and the other needs it true. A debug flag can let both run, and then this
				// branch overwrites the label and context while both click handlers stay added.
				if (_debugShowUpdate || isPurchased)
				{
					var isPlayable = DLCHelper.IsExpansionPlayable(productIdentifier);
					Debug.Log("isPlayable = " + isPlayable);
					if (_debugShowUpdate || !isPlayable)
					{
						showed = true;
						_analyticsContext = "UpdateSeasonPass";
						YesButtonLabel.text = "download season pass update";
						YesButton.onClick.Add(new EventDelegate(this, "DownloadUpdate"));

						var seasonPassProducts = DLCHelper.ProductDataModel.FindProductsWithExpansion(productIdentifier);
						// A product that lists more than one expansion is treated as the season
						// pass. If none matches, _downloadProduct keeps its earlier value, which
						// may be null.
						var seasonPassProduct = seasonPassProducts.FirstOrDefault(p => p.ExpansionIdentifiers.Count() > 1);
						if (seasonPassProduct != null)
						{
							_downloadProduct = seasonPassProduct;
							Debug.Log("Found season pass: " + seasonPassProduct.Identifier);
						}
					}
				}
			}

			return showed;
		}

		public void GetExpansionPacks()
		{
			Analytics.LogExpansionInfoPositiveAction(_showingProductIdentifier, _analyticsContext);
			// Goes through the custom URL handler to open the store screen on the product being
			// shown.
			CustomURLHelper.ActOnURL("sotm://screen/DLCStore?product=" + _showingProductIdentifier);
		}

		public void DownloadUpdate()
		{
			Analytics.LogExpansionInfoPositiveAction(_showingProductIdentifier, _analyticsContext);

			// Hides both choice buttons and shows the status label, which makes Update start
			// polling the download status.
			DLCHelper.DownloadProduct(_downloadProduct);
			YesButton.gameObject.SetActive(false);
			NoButton.gameObject.SetActive(false);
			StatusLabel.gameObject.SetActive(true);
			StatusLabel.text = "Restoring purchases...";
		}

		public void NoClicked()
		{
			Analytics.LogExpansionInfoNegativeAction(_showingProductIdentifier, _analyticsContext);

			gameObject.SetActive(false);
		}
	}
}
