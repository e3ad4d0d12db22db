using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class DLCHelper
    {

        public const string DigitalFoilHeroProductIdentifier = "DigitalFoilHero";
        public const string DigitalFoilVillainProductIdentifier = "DigitalFoilVillain";

        public static ProductDataModel ProductDataModel { get; private set; }

        public static void InitializeProductDataModel(TextAsset textAsset)
        {
            if (DLCHelper.ProductDataModel == null)
                DLCHelper.ProductDataModel = new ProductDataModel(textAsset.text);
        }

        public static IEnumerable<string> AllPlayableDeckIdentifiers
        {
            get
            {
                return DLCHelper.AllBaseDeckIdentifiers.Union(DLCHelper.UnlockedExpansionDeckIdentifiers);
            }
        }

        public static IEnumerable<string> AllPlayableHeroIdentifiers
        {
            get
            {
                return DeckDefinition.AvailableHeroes.Except(DLCHelper.AllExpansionHeroIdentifiers).Union(DLCHelper.UnlockedExpansionHeroIdentifiers);
            }
        }

        public static IEnumerable<string> AllPlayableVillainIdentifiers
        {
            get
            {
                return DeckDefinition.AvailableVillains.Except(DLCHelper.AllExpansionVillainIdentifiers).Union(DLCHelper.UnlockedExpansionVillainIdentifiers);
            }
        }

        public static IEnumerable<string> AllPlayableTeamVillainIdentifiers
        {
            get
            {
                return DeckDefinition.AvailableVillainTeamMembers.Except(DLCHelper.AllExpansionTeamVillainIdentifiers).Union(DLCHelper.UnlockedExpansionTeamVillainIdentifiers);
            }
        }

        public static IEnumerable<string> AllPlayableEnvironmentIdentifiers
        {
            get
            {
                return DeckDefinition.AvailableEnvironments.Except(DLCHelper.AllExpansionEnvironmentIdentifiers).Union(DLCHelper.UnlockedExpansionEnvironmentIdentifiers);
            }
        }

        public static IEnumerable<string> AllDeckIdentifiers
        {
            get
            {
                return DeckDefinition.AvailableHeroes.Union(DeckDefinition.AvailableVillains).Union(DeckDefinition.AvailableEnvironments)
                    .Union(DeckDefinition.AvailableVillainTeamMembers);
            }
        }

        public static IEnumerable<string> UnlockedExpansionDeckIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from identifier in DLCHelper.AllExpansionDeckIdentifiers
                       where DLCHelper.AllDeckIdentifiers.Contains(identifier) && IsDeckPlayable(identifier)
                       select identifier;
            }
        }

        public static IEnumerable<string> UnlockedExpansionHeroIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from identifier in DLCHelper.AllExpansionHeroIdentifiers
                       where DLCHelper.IsDeckPlayable(identifier)
                       select identifier;
            }
        }

        public static IEnumerable<string> UnlockedExpansionVillainIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from identifier in DLCHelper.AllExpansionVillainIdentifiers
                       where DLCHelper.IsDeckPlayable(identifier)
                       select identifier;
            }
        }

        public static IEnumerable<string> UnlockedExpansionTeamVillainIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from identifier in DLCHelper.AllExpansionTeamVillainIdentifiers
                       where DLCHelper.IsDeckPlayable(identifier)
                       select identifier;
            }
        }

        public static IEnumerable<string> UnlockedExpansionEnvironmentIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from identifier in DLCHelper.AllExpansionEnvironmentIdentifiers
                       where DLCHelper.IsDeckPlayable(identifier)
                       select identifier;
            }
        }

        public static IEnumerable<string> AllBaseDeckIdentifiers
        {
            get
            {
                return DLCHelper.AllDeckIdentifiers.Except(DLCHelper.AllExpansionDeckIdentifiers);
            }
        }

        public static IEnumerable<string> AllExpansionDeckIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return DLCHelper.ProductDataModel.AllExpansionDeckIdentifiers;
            }
        }

        public static IEnumerable<string> AllExpansionHeroIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
               
                return DLCHelper.ProductDataModel.AllExpansionHeroDeckIdentifiers;
            }
        }

        public static IEnumerable<string> AllExpansionVillainIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return DLCHelper.ProductDataModel.AllExpansionVillainDeckIdentifiers;
            }
        }

        public static IEnumerable<string> AllExpansionTeamVillainIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return DLCHelper.ProductDataModel.AllExpansionTeamVillainDeckIdentifiers;
            }
        }

        public static IEnumerable<string> AllExpansionEnvironmentIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return DLCHelper.ProductDataModel.AllExpansionEnvironmentDeckIdentifiers;
            }
        }

        public static IEnumerable<string> AllPlayableExpansionIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from e in DLCHelper.ProductDataModel.AllExpansionIdentifiers
                       where DLCHelper.IsExpansionPlayable(e)
                       select e;
            }
        }

        public static IEnumerable<string> AllUnplayableExpansionIdentifiers
        {
            get
            {
                if (ProductDataModel == null)
                {
                    Debug.LogWarning("Product data model not initialized!");
                    return new List<string>();
                }
                return from e in DLCHelper.ProductDataModel.AllExpansionIdentifiers
                       where DLCHelper.IsExpansionPlayable(e) == false
                       select e;
            }
        }

        // Returns the path to the bundle file, or null if no folder for the bundle could be found
        public static string AssetBundlePathForExpansionIdentifier(string expansionIdentifier, Product product = null)
        {
            DebugLogger.LogForAmazon("AssetBundlePathForExpansionIdentifier: " + expansionIdentifier + ", product = " + product);

            string downloadDataPath = null;

            if (expansionIdentifier == ResourceHelper.CoreAssetBundleIdentifier)
            {
                downloadDataPath = Application.streamingAssetsPath;

#if UNITY_ANDROID
                downloadDataPath = Application.dataPath + "!assets/";
#endif
            }

            // Build name
            string target = "Standalone";
#if UNITY_WEBPLAYER
			target = "WebPlayer";
#elif UNITY_STANDALONE_OSX
				target = "Standalone";
#elif UNITY_STANDALONE_WIN
				target = "Standalone";
#elif UNITY_STANDALONE_LINUX
				target = "Standalone";
#elif UNITY_IOS
				target = "iOS";
#elif UNITY_ANDROID
            target = "Android";
#endif

            string bundleFilename = String.Format("{0}-{1}.unity3d", expansionIdentifier, target);

            if (downloadDataPath == null)
            {
                if (product != null)
                {
                    downloadDataPath = product.UnibillerDownloadPath;
                }
                else
                {
                    // Search all direct dependent products to see if we can find an existing one
                    // We could do further deep searching to find products that depend on this expansion, 
                    // but doesn't seem like there's very many use cases for it and the assets are downloaded in the same place anyway
                    IEnumerable<Product> productsWithExpansion = ProductDataModel.FindProductsWithExpansion(expansionIdentifier).Where(p => IsProductPurchased(p.Identifier));

                    foreach(Product p in productsWithExpansion)
                    {
                        DebugLogger.LogForAmazon("AssetBundlePathForExpansionIdentifier: Checking product " + p);

                        string path = p.UnibillerDownloadPath;
                        if (!String.IsNullOrEmpty(path) && File.Exists(Path.Combine(path, bundleFilename)))
                        {
                            downloadDataPath = path;
                            break;
                        }
                    }
                }
            }

            string bundlePath = null;
            DebugLogger.LogForAmazon("AssetBundlePathForExpansionIdentifier: folder = " + downloadDataPath + ", filename = " + bundleFilename);
            if (!String.IsNullOrEmpty(downloadDataPath) && !String.IsNullOrEmpty(bundleFilename))
            {
                bundlePath = Path.Combine(downloadDataPath, bundleFilename);
            }

            DebugLogger.LogForAmazon("AssetBundlePathForExpansionIdentifier result: " + bundlePath);

            return bundlePath;
        }

        public static bool IsDeckDownloaded(string deckIdentifier)
        {
            bool result = AllBaseDeckIdentifiers.Contains(deckIdentifier);
            if (!result && ProductDataModel != null)
            {
                Expansion expansion = ProductDataModel.FindExpansionWithDeckIdentifier(deckIdentifier);
                if (expansion != null)
                    result = IsExpansionDownloaded(expansion.Identifier);
            }
            return result;
        }

        // Checks if the expansion has already been downloaded.
        // To be used by the download button
        public static bool IsExpansionDownloaded(string expansionIdentifier, Product product = null)
        {
            bool result = false;

            DebugLogger.LogForAmazon("IsExpansionDownloaded: " + expansionIdentifier + ", product = " + product);

            string path = DLCHelper.AssetBundlePathForExpansionIdentifier(expansionIdentifier, product);
            result = path != null && File.Exists(path);

            DebugLogger.LogForAmazon("IsExpansionDownloaded result: " + result);

            return result;
        }

        // To be used when about to load the block
        public static bool IsExpansionUpToDate(string expansionIdentifier)
        {
            bool result = false;
            if (ProductDataModel != null)
            {
                Expansion expansion = ProductDataModel.AllExpansions.Where<Expansion>(e => e.Identifier == expansionIdentifier).FirstOrDefault();
                if (expansion != null)
                {
                    if (expansion.DownloadedAssetBundleVersion == null)
                    {
                        Debug.LogWarning("IsExpansionUpToDate called without data being updated!");
                    }
                    else
                    {
                        int? version = expansion.DownloadedAssetBundleVersion;
                        result = (version != null && version >= expansion.RequiredAssetBundleVersion);
                    }
                }
            }
            return result;
        }

        public static bool IsProductDownloaded(Product product)
        {
            bool result = product.ExpansionIdentifiers.All(e => IsExpansionDownloaded(e, product));
            return result;
        }

        public static bool IsProductDownloaded(string productIdentifier)
        {
            bool result = false;

            if (ProductDataModel != null)
            {
                Product product = ProductDataModel.FindProduct(productIdentifier);
                result = DLCHelper.IsProductDownloaded(product);
            }

            return result;
        }

        static HashSet<string> _playableDeckCache = null;

        // Returns whether the given deck belongs to the base game or to a purchased expansion
        public static bool IsDeckPurchased(string deckIdentifier)
        {
            bool result = AllBaseDeckIdentifiers.Contains(deckIdentifier);
            if (!result && ProductDataModel != null)
            {
                Expansion expansion = ProductDataModel.FindExpansionWithDeckIdentifier(deckIdentifier);
                if (expansion != null)
                    result = IsExpansionPurchased(expansion.Identifier);
            }
            return result;
        }

        public static bool IsExpansionPurchased(string expansionIdentifier)
        {
            bool result = false;

            if (ProductDataModel != null)
            {
                // Find all hypothetical products that could unlock this expansion
                IEnumerable<Product> productsWithExpansion = ProductDataModel.FindProductsWithExpansion(expansionIdentifier);

                result = productsWithExpansion.Any(IsProductPurchased);
            }

            return result;
        }

        public static bool IsExpansionPlayable(string expansionIdentifier)
        {
            return DLCHelper.IsExpansionPurchased(expansionIdentifier) && DLCHelper.IsExpansionDownloaded(expansionIdentifier) && DLCHelper.IsExpansionUpToDate(expansionIdentifier);
        }

        public static bool IsDeckPlayable(string identifier)
        {
            if (_playableDeckCache == null)
            {
                // If the cache is empty, ensure it's populated, then check for our specific value
                UpdatePlayableDeckCache();
            }

            return _playableDeckCache.Contains(identifier);
        }

        public static bool IsPlayableDeckCachePopulated()
        {
            return !(_playableDeckCache == null);
        }

        public static void UpdatePlayableDeckCache()
        {
            _playableDeckCache = new HashSet<string>(AllBaseDeckIdentifiers);

            if (ProductDataModel != null)
            {
                // Check all DLC to see if they're playable
                UpdateDownloadedBundleVersions();

                foreach (Expansion expansion in ProductDataModel.AllExpansions)
                {
                    // If we can find a product that unlocks this expansion and gave it to us, it should be playable
                    if (IsExpansionPlayable(expansion.Identifier))
                        _playableDeckCache.UnionWith(expansion.DeckIdentifiers);
                }
            }
        }

        public static bool IsProductPurchased(Product product)
        {
            bool result = false;

            DebugLogger.LogForAmazon("IsProductPurchased start: " + product);
            if (product.Available)
            {
                int count = Unibiller.GetPurchaseCount(product.UnibillIdentifier);
                DebugLogger.LogForAmazon("IsProductPurchased purchase count is: " + count);
                result = count > 0;
            }

            DebugLogger.LogForAmazon("IsProductPurchased result: " + product + " = " + result);

            return result;
        }

        public static bool IsProductPurchased(string productIdentifier)
        {
            if (ProductDataModel == null)
            {
                Debug.LogWarning("Product data model not initialized! Assuming not purchased.");
                return false;
            }
            Product product = ProductDataModel.FindProduct(productIdentifier);
            return IsProductPurchased(product);
        }

        public static bool IsProductUpToDate(Product product)
        {
            return product.ExpansionIdentifiers.All(IsExpansionUpToDate);
        }

        public static string LocalizedTitleForProduct(Product product)
        {
            string result = product.Title;

            if (DLCManager.Initialized)
            {
                PurchasableItem item = Unibiller.GetPurchasableItemById(product.UnibillIdentifier);
                if (!String.IsNullOrEmpty(item.localizedTitle))
                {
                    result = item.localizedTitle.Replace(" (Sentinels of the Multiverse)", String.Empty);
                }
            }
            return result;
        }

        public static string LocalizedPriceForProduct(Product product)
        {
            string result = null;
            
            if (DLCManager.Initialized)
            {
                PurchasableItem item = Unibiller.GetPurchasableItemById(product.UnibillIdentifier);
                if (!String.IsNullOrEmpty(item.localizedPriceString))
                {
                    result = item.localizedPriceString;
                }
            }
            
            return result;
        }

        public static bool PurchaseProduct(Product product)
        {
            bool result = false;
            
            Analytics.LogInitiatePurchase(product);

            if (DLCManager.Initialized)
            {
                DLCManager.SetStatusForProduct(product.Identifier, "Purchasing...");

                result = true;

                Unibiller.initiatePurchase(product.UnibillIdentifier, string.Empty);
            }

            if (!result)
            {
                DLCManager.SetStatusForProduct(product.Identifier, "Could not purchase. Make sure you are connected to the Internet.");
            }

            return result;
        }

        public static bool DownloadProduct(Product product)
        {
            bool result = false;
            
            Analytics.LogInitiateDownload(product);

            if (product.DownloadSize == null)
            {
                result = true;
            }
            else if (DLCManager.Initialized)
            {
                DLCManager.SetStatusForProduct(product.Identifier, "Downloading...");

                // First, delete if already downloaded partway through
                if (Unibiller.IsContentDownloaded(product.UnibillIdentifier))
                {
                    Debug.Log("Deleting downloaded content first");
                    Unibiller.DeleteDownloadedContent(product.UnibillIdentifier);
                }

                PurchasableItem item = Unibiller.GetPurchasableItemById(product.UnibillIdentifier);
                Debug.Log("Calling Unibiller.DownloadContent: " + item.Id);
                Unibiller.DownloadContent(item.Id, item);
                result = true;
            }

            if (!result)
            {
                DLCManager.SetStatusForProduct(product.Identifier, "Could not download. Make sure you are connected to the Internet.");
            }

            return result;
        }

        public static void ViewInSteamStore(Product product)
        {
        }

        public static void RestorePurchases()
        {
            Analytics.LogRestorePurchases();
            
            if (DLCManager.Initialized)
            {
                Unibiller.restoreTransactions();
            }
        }

        public static bool IsModeAvailable(GameSetupViewController.GameMode mode, string expansions)
        {
            if (mode == GameSetupViewController.GameMode.TeamVillain)
            {
                if (!expansions.Contains("Vengeance") && !expansions.Contains("VillainsOfTheMultiverse"))
                {
                    return false;
                }
            }
            else if (mode == GameSetupViewController.GameMode.OblivAeon && !expansions.Contains("OblivAeon"))
            {
                return false;
            }
            return true;
        }

        public static bool IsTeamModeAvailable()
        {
            return DLCHelper.IsExpansionPlayable("Vengeance") || DLCHelper.IsExpansionPlayable("VillainsOfTheMultiverse");
        }

        public static bool IsOblivAeonModeAvailable()
        {
            return false;
        }

        // Load each bundle, get the version and store it in the expansion object
        public static void UpdateDownloadedBundleVersions()
        {
            foreach (Expansion expansion in ProductDataModel.AllExpansions)
            {
                if (IsExpansionPurchased(expansion.Identifier) && IsExpansionDownloaded(expansion.Identifier))
                {
                    AssetBundle bundle = ResourceHelper.LoadAssetBundle(expansion.Identifier, true);
                    if (bundle != null)
                    {
                        if (!bundle.Contains("AssetBundleVersion.txt"))
                        {
                            Debug.LogWarningFormat("{0} has no version file", bundle.name);
                            expansion.DownloadedAssetBundleVersion = -1;
                        }
                        else
                        {
                            TextAsset ta = bundle.LoadAsset<TextAsset>("Assets/AssetBundleVersion.txt");
                            int bundleVersion;
                            if (Int32.TryParse(ta.text, out bundleVersion))
                            {
                                expansion.DownloadedAssetBundleVersion = bundleVersion;
                            }
                            else
                            {
                                Debug.LogWarning("Could not parse version for " + bundle.name + ": " + ta.text);
                                expansion.DownloadedAssetBundleVersion = -1;
                            }
                        }
                    }
                }
            }
        }

        // Returns false if any purchased and downloaded expansion has an unknown or outdated bundle version
        public static bool CheckAllBundleVersions()
        {
            bool result = true;
            foreach (Expansion expansion in ProductDataModel.AllExpansions)
            {
                if (IsExpansionPurchased(expansion.Identifier) && IsExpansionDownloaded(expansion.Identifier))
                {
                    if (expansion.DownloadedAssetBundleVersion == null)
                    {
                        Debug.LogWarning("CheckBundleVersions called, but we haven't updated the values yet!");
                        result = false;
                        break;
                    }
                    if (expansion.DownloadedAssetBundleVersion.Value < expansion.RequiredAssetBundleVersion)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
