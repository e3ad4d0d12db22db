/*
 * Fills a purchase prompt for the expansion that owns a given card, then sends the player to the
 * in-game store for it. ConfigureWithCard looks up the expansion, its product and a season pass
 * that contains it. It sets the labels and the background tint, and stores the expansion and
 * season pass identifiers in fields. BuyExpansion and BuySeasonPass read only those fields, so
 * ConfigureWithCard must run first. Each path also logs an analytics event.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class ExpansionPurchasePanel : MonoBehaviour
    {
        #region Public Variables

        public UILabel TitleLabel;
        // Expansion description label
        public UILabel DescriptionLabel;
        public UILabel BuyButtonLabel;
        public UISprite BackgroundSprite;

        public UILabel BuySeasonPassButtonLabel;
        public UILabel SeasonPassDescriptionLabel;

        /// <summary>
        /// Written by ConfigureWithCard and read by both buy methods to build the store request.
        /// </summary>
        [NonSerialized]
        private string _expansionIdentifier;

        [NonSerialized]
        private string _seasonPassIdentifier;

        #endregion

        #region Public Methods

        public void ConfigureWithCard(Card card)
        {
            Expansion expansion = DLCHelper.ProductDataModel.FindExpansionWithDeckIdentifier(card.Owner.DeckDefinition.Identifier);
            _expansionIdentifier = expansion.Identifier;

            Product product = DLCHelper.ProductDataModel.FindProduct(_expansionIdentifier);

            // The season pass is the first product that includes this expansion and bundles more
            // than one expansion; First throws if none matches.
            Product seasonPass = DLCHelper.ProductDataModel.FindProductsWithExpansion(_expansionIdentifier)
                .Where(p => p.ExpansionIdentifiers.Count() > 1).First();
            _seasonPassIdentifier = seasonPass.Identifier;
            BuySeasonPassButtonLabel.text = seasonPass.Title;

            // Only this one identifier gets replacement text; for any other season pass the label
            // keeps the text it already had.
            if (_seasonPassIdentifier == "SeasonPass2")
            {
                SeasonPassDescriptionLabel.text = "Get [b]season pass 2[/b] for one low price and save money!";
            }

            //if the individual expansion is available for purchase, it should be shown to the user
            //otherwise check the season pass
            Product displayedProduct = product.Available ? product : seasonPass;
            TitleLabel.text = displayedProduct.Title;

            if (DLCHelper.IsExpansionPurchased(_expansionIdentifier))
            {
                DescriptionLabel.text = "one or more of your expansion packs need to be updated. visit the expansion packs screen to re-download.";
                BuyButtonLabel.text = "update now";
            }
            else
            {
                // When the product has no setup description, the description and button labels are
                // left unchanged; the format puts the deck name into placeholder 0.
                if (displayedProduct.GameSetupDescription != null)
                {
                    DescriptionLabel.text = string.Format(displayedProduct.GameSetupDescription, card.Owner.DeckDefinition.Name);
                    BuyButtonLabel.text = "buy now";
                }
            }
            BackgroundSprite.color = HexColor.HexToRGB(displayedProduct.BackgroundColor);

            Analytics.LogSetupGameExpansionPurchaseShown(_expansionIdentifier);
        }

        public void BuyExpansion()
        {
            Product expansion = DLCHelper.ProductDataModel.FindProduct(_expansionIdentifier);
            // Starts with the individual expansion when it is on sale, else the season pass; for
            // an owned expansion, an owned season pass then wins. For example, an owned and
            // available expansion plus an owned season pass gives the season pass identifier.
            string product = expansion.Available ? expansion.Identifier : _seasonPassIdentifier;

            if (DLCHelper.IsExpansionPurchased(_expansionIdentifier))
            {
                if (DLCHelper.IsProductPurchased(_seasonPassIdentifier))
                {
                    product = _seasonPassIdentifier;
                }
                Analytics.LogSetupGameExpansionUpdatePressed(_expansionIdentifier);
            }
            else
            {
                Analytics.LogSetupGameExpansionPurchaseBuyPressed(_expansionIdentifier);
            }

            CustomURLHelper.ActOnURL("sotm://screen/DLCStore?product=" + product);
        }

        public void BuySeasonPass()
        {
            Analytics.LogSetupGameExpansionPurchaseSeasonPassPressed(_expansionIdentifier);

            CustomURLHelper.ActOnURL("sotm://screen/DLCStore?product=" + _seasonPassIdentifier);
        }

        #endregion
    }
}
