/*
 * Runs the DLC store screen. Start builds one cell per product, subscribes to each cell's
 * selection event, and selects a product named by a custom URL or else the first one. The selected
 * product drives the title, description, price, size, buy-button and status labels. UpdateControls
 * rewrites these labels on selection and then about once a second from Update. Buy either
 * connects, purchases or downloads after an Android free-space check, and each path runs as a
 * coroutine that first waits for DLCManager to initialize.
 */
using UnityEngine;

using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class DLCStoreViewController : MonoBehaviour
    {
        public UIGrid Grid;
        public UILabel BuyButtonLabel;
        public UILabel TitleLabel;
        public UILabel DescriptionLabel;
        public UILabel PriceLabel;
        public UILabel SizeLabel;
        public TextAsset ProductData;
        public GameObject ProductCellPrefab;
        public UIPanel ConfirmationPanel;
        public UILabel ConfirmationLabel;
        public UITexture BackgroundTexture;
        public UILabel StatusLabel;
        public UISprite TextBackgroundSprite;
        
        public UIScrollView ProductScrollView;

        public UIButton RestorePurchasesButton;

        public UIPanel ErrorPanel;
        public UILabel ErrorLabel;

        public TopMenuPanelPortraitController TopMenuPanel;

        #region ProductCell State

        /// <summary>
        /// The product whose details are shown and which Buy and ConfirmBuy act on. It is null
        /// until a product is selected, and while it is null Update never refreshes the controls.
        /// </summary>
        [System.NonSerialized]
        private Product _selectedProduct;

        #endregion

        private void Start()
        {
            DLCManager.HasPlayerVisitedDLCStore = true;
            
            // The product model is loaded from the ProductData asset before anything below reads
            // DLCHelper.ProductDataModel.
            DLCHelper.InitializeProductDataModel(ProductData);

            DLCHelper.UpdatePlayableDeckCache();
            
            ProductScrollView.ResetPosition();

            var products = DLCHelper.ProductDataModel.AllProducts;

            foreach(var product in products)
            {
                // Each cell's GameObject is named by product identifier, and its selection event
                // routes clicks back to OnProductSelected.
                var productCellObj = Grid.gameObject.AddChild(ProductCellPrefab);
                var productCell = productCellObj.GetComponent<DLCStoreProductCell>();
                productCell.name = product.Identifier;
                productCell.ConfigureWithProduct(product);
                productCell.onProductSelected += OnProductSelected;
            }
            
            Grid.repositionNow = true;
            ProductScrollView.ResetPosition();

            // A custom URL for the DLCStore screen may name a product to open. An unknown or
            // unavailable identifier falls back to the first product in the list.
            var parameters = CustomURLHelper.GetParametersForAction("screen", "DLCStore", true);
            if(parameters != null && parameters.ContainsKey("product"))
            {
                string productID = parameters["product"];
                Debug.Log("Custom URL product: " + productID);

                var product = products.FirstOrDefault(p => p.Identifier == productID);
                if(product == null || !product.Available)
                {
                    product = products.First();
                }

                OnProductSelected(product);
            }
            else
            {
                // With no URL product the first product is selected. An empty list gives null,
                // which OnProductSelected ignores.
                OnProductSelected(products.FirstOrDefault());
            }
            
            if (GameConstants.IsPortrait && TopMenuPanel != null)
            {
                TopMenuPanel.ExtraButtonClicked += RestorePurchases;
            }
        }

        /// <summary>
        /// Seconds until the next periodic refresh. It starts at 0, so the first Update refreshes
        /// at once. At 60 fps each frame subtracts about 0.0167, so after a reset to 1 the next
        /// refresh comes about 60 frames later.
        /// </summary>
        [System.NonSerialized]
        private float _updateTimeout;
        
        private void Update()
        {
            _updateTimeout -= Time.deltaTime;

            // Refreshing about once a second rather than every frame still lets DLCManager status
            // changes reach the labels. While nothing is selected the timer just keeps running
            // down.
            if(_selectedProduct != null && _updateTimeout <= 0)
            {
                UpdateControls();
                _updateTimeout = 1;
            }
        }
        
        private void OnProductSelected(Product product)
        {
            if(product != null)
            {
                // Every selection is logged, including selecting the same product again.
                Analytics.LogProductShown(product);
                
                _selectedProduct = product;

                UpdateControls();

                // keepLandscape is true only for the DigitalFoilHero and DigitalFoilVillain
                // products, and only in landscape layout.
                var keepLandscape = GameConstants.IsLandscape && (product.Identifier == "DigitalFoilHero" ||
                                                                  product.Identifier == "DigitalFoilVillain");
                ResourceHelper.LoadDLCStoreBackgroundTexture(BackgroundTexture, product.Identifier, null, keepLandscape);
                // The text backdrop is recolored only when the product defines a hex
                // BackgroundColor. Otherwise it keeps the previous product's color.
                if (product.BackgroundColor != null)
                {
                    TextBackgroundSprite.color = product.BackgroundColor.HexToRGB();                    
                }
            }
        }

        /// <summary>
        /// Rewrites every detail label from _selectedProduct, so it must not run while that field
        /// is null; both callers check this first.
        /// </summary>
        private void UpdateControls()
        {
            TitleLabel.text = DLCHelper.LocalizedTitleForProduct(_selectedProduct);

            if(_selectedProduct.Description != null)
            {
                DescriptionLabel.text = _selectedProduct.Description.Replace("{BR}", System.Environment.NewLine);
            }
            else
            {
                DescriptionLabel.text = null;
            }
                        
            // The restore button is shown by default and hidden again only while the store is not
            // connected.
            RestorePurchasesButton.gameObject.SetActive(true);

            // Branches are checked in order: not connected; not purchased (price and buy);
            // purchased with a download size (download or redownload); then purchased with nothing
            // to download.
            if(!DLCManager.Initialized)
            {
                BuyButtonLabel.text = "connect to store";
                RestorePurchasesButton.gameObject.SetActive(false);
            }
            else if(!DLCHelper.IsProductPurchased(_selectedProduct))
            {
                PriceLabel.text = DLCHelper.LocalizedPriceForProduct(_selectedProduct);
                BuyButtonLabel.text = "buy";
            }
            else if(_selectedProduct.DownloadSize != null)
            {
                if(DLCHelper.IsProductDownloaded(_selectedProduct))
                {
                    PriceLabel.text = "{purchased & downloaded}";
                    BuyButtonLabel.text = "redownload";
                }
                else
                {
                    PriceLabel.text = "{purchased, but not downloaded}";
                    BuyButtonLabel.text = "download";
                }
            }
            else
            {
                BuyButtonLabel.text = "thanks!";
                PriceLabel.text = "{purchased}";
            }

            var downloadSize = _selectedProduct.DownloadSize;
            var installedSize = _selectedProduct.InstalledSize;

            // Sizes show only when both are set. For example, 500 and 1200 give 'Download: 500 MB'
            // and 'Installed: 1200 MB' on two lines.
            if(downloadSize != null && installedSize != null)
            {
                SizeLabel.text = string.Format("Download: {0} MB\nInstalled: {1} MB", downloadSize, installedSize);
            }
            else
            {
                SizeLabel.text = null;
            }

            // While the store is not connected, the status is the initialization error or the
            // connecting message, so it is never null then. Once connected, the status is the
            // product's own status, or else any initialization error.
            string errorMessage = null;
            if(!DLCManager.Initialized)
            {
                errorMessage = DLCManager.InitializeErrorMessage ?? "Attempting to connect to the store...";
            }
            else
            {
                errorMessage = DLCManager.GetStatusForProduct(_selectedProduct.Identifier);
                // A null product status leaves Screen.sleepTimeout as it was. Only a status string
                // decides between never sleeping and the system setting.
                if(errorMessage == null)
                {
                    errorMessage = DLCManager.InitializeErrorMessage;
                }
                else
                {
                    Screen.sleepTimeout = errorMessage.Contains("Downloading,") ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;        // While downloading we refrain from going to sleep since depending on operating system behavior, the game can pause when the device goes to sleep.
                }
            }
            StatusLabel.text = errorMessage;
            StatusLabel.gameObject.SetActive(errorMessage != null);

            // Any status message replaces the price and size. While the store is not connected
            // both are therefore cleared, including the price that the 'connect to store' branch
            // does not set.
            if(errorMessage != null)
            {
                PriceLabel.text = null;
                SizeLabel.text = null;
            }
        }
        
        private void OnDestroy()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;           // Just in case user hit download but left the game without it completing.
        }

        /// <summary>
        /// When the store is not connected, only initialization starts. Otherwise products that
        /// have both sizes get a free-space check. A duplicate purchase then asks for confirmation,
        /// an unpurchased product is bought, and a purchased one is downloaded.
        /// </summary>
        public void Buy()
        {
            if(!DLCManager.Initialized)
            {
                StartCoroutine(InitializeManager());
            }
            else
            {                
                var downloadSize = _selectedProduct.DownloadSize;
                var installedSize = _selectedProduct.InstalledSize;

                bool showWarning = false;
                int? availableSpace = null;
                int? requiredSpace = null;
                // The sizes are treated as megabytes here, as in the size label.
                if(downloadSize != null && installedSize != null)
                {
                    try
                    {
                        string dataDirectoryFunction = "getDataDirectory";
                        // If the app's ApplicationInfo flags include FLAG_EXTERNAL_STORAGE, free
                        // space is measured on external storage instead of the data directory.
                        using(var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
                            var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                            var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", CurrentBundleVersion.bundleIdentifier, 0);
                            var applicationInfo = packageInfo.Get<AndroidJavaObject>("applicationInfo");
                            var FLAG_EXTERNAL_STORAGE = applicationInfo.GetStatic<int>("FLAG_EXTERNAL_STORAGE");
                            var installedExternal = (applicationInfo.Get<int>("flags") & FLAG_EXTERNAL_STORAGE) == FLAG_EXTERNAL_STORAGE;

                            Debug.Log("isExternal: " + installedExternal);

                            if(installedExternal)
                            {
                                dataDirectoryFunction = "getExternalStorageDirectory";
                            }
                        }

                        var environmentClass = new AndroidJavaClass("android.os.Environment");
                        var dataDirectory = environmentClass.CallStatic<AndroidJavaObject>(dataDirectoryFunction);
                        string path = dataDirectory.Call<string>("getAbsolutePath");

                        Debug.Log("environment path is " + path);

                        Debug.Log("Calling StatFs with " + path);
                        // StatFs gives the count of free blocks and the block size. For example,
                        // 3,000,000 blocks of 4096 bytes are 12,288,000,000 bytes, and dividing by
                        // 1048576 bytes per MB gives 11718 MB after truncation to int.
                        var statObj = new AndroidJavaObject("android.os.StatFs", path);
                        var blocksAvailable = statObj.Call<long>("getAvailableBlocksLong");
                        var blockSize = statObj.Call<long>("getBlockSizeLong");
                        var availableBytes = blocksAvailable * blockSize;
                        availableSpace = (int) (availableBytes / 1048576L);
                        // For example, a 500 MB download with a 1200 MB install requires 1700 MB.
                        requiredSpace = downloadSize + installedSize;
                    }
                    catch(System.Exception e)
                    {
                        // A failure in the Java calls is logged and leaves both values null, since
                        // they are assigned last. Then no warning is shown and the purchase or
                        // download goes ahead.
                        Debug.LogError("Could not determine free space available.");
                        Debug.LogException(e);
                    }

                    if(availableSpace != null && requiredSpace != null)
                    {
                        Debug.Log("Available: " + availableSpace + ", required: " + requiredSpace);
                        // The warning appears only when free space is strictly less than required,
                        // so 1700 MB free against 1700 MB needed passes.
                        showWarning = availableSpace != null && requiredSpace != null && availableSpace < requiredSpace;
                    }
                }

                if(showWarning)
                {
                    Debug.Log("Showing size warning!");
                    // MB are divided by 1024 and printed with one decimal. For example, 11718 MB
                    // shows as 11.4 GB and 1700 MB as 1.7 GB.
                    var availableSpaceGb = availableSpace.Value / 1024d;
                    var requiredSpaceGb = requiredSpace.Value / 1024d;
                    
                    var errorMessage = string.Format("The installation process of [b]{0}[/b] temporarily requires [b]{1} MB ({2} GB)[/b] of free space. This device has [b]{3} MB ({4} GB)[/b] available. Please clear some space by removing apps or media.", _selectedProduct.Title, requiredSpace, requiredSpaceGb.ToString("F1"), availableSpace, availableSpaceGb.ToString("F1"));

                    ErrorLabel.text = errorMessage;
                    ErrorPanel.gameObject.SetActive(true);

                    // Returning here stops the purchase or download until the player presses buy
                    // again with enough space.
                    return;
                }

                if(!DLCHelper.IsProductPurchased(_selectedProduct))
                {
                    // Check if selected product is an instance of a product containing each of its expansions, and in that case check if user already owns that product.
                    Product productOwned = null;
                    // Only products with a single expansion are checked. A product with expansions
                    // [A] matches a purchased available product with [A, B], and the first match
                    // wins.
                    if(_selectedProduct.ExpansionIdentifiers.Count() == 1)
                    {
                        foreach(var availableProduct in DLCHelper.ProductDataModel.AvailableProducts)
                        {
                            if(availableProduct != _selectedProduct &&
                               _selectedProduct.ExpansionIdentifiers.All(e => availableProduct.ExpansionIdentifiers.Contains(e)) &&
                               DLCHelper.IsProductPurchased(availableProduct))
                            {
                                productOwned = availableProduct;
                                break;
                            }
                        }
                    }

                    // Owning a containing product does not block the purchase. It opens
                    // ConfirmationPanel, whose ConfirmBuy goes on to buy.
                    if(productOwned != null)
                    {
                        Debug.Log("Already own " + productOwned.Identifier);
                        var message = string.Format("You already own [b]{0}[/b], which contains all of the content in [b]{1}[/b]. Are you sure you want to buy [b]{1}[/b]?", DLCHelper.LocalizedTitleForProduct(productOwned), DLCHelper.LocalizedTitleForProduct(_selectedProduct));
                        ConfirmationLabel.text = message;
                        ConfirmationPanel.gameObject.SetActive(true);
                    }
                    else
                    {
                        StartCoroutine(InitializeAndBuy(_selectedProduct));
                    }
                }
                else
                {
                    // Every purchased product takes this path, including one with no download size
                    // whose button reads 'thanks!'.
                    StartCoroutine(InitializeAndDownload(_selectedProduct));
                }
            }
        }

        /// <summary>
        /// Buys whichever product is selected at the moment of confirmation, then hides the panel.
        /// </summary>
        public void ConfirmBuy()
        {
            StartCoroutine(InitializeAndBuy(_selectedProduct));
            ConfirmationPanel.gameObject.SetActive(false);
        }

        public void RestorePurchases()
        {
            StartCoroutine(InitializeAndRestorePurchases());
        }

        public void ForceFinishPendingTransactions()
        {
            StartCoroutine(InitializeAndForceFinishPendingTransactions());
        }

        /// <summary>
        /// Calls DLCManager.Initialize only when the manager is not yet initialized. It then yields
        /// one frame at a time until initialization succeeds or an error message appears. A failure
        /// is only logged, so callers check Initialized again afterwards.
        /// </summary>
        private IEnumerator InitializeManager()
        {
            if(!DLCManager.Initialized)
            {
                Debug.Log("Initializating the DLC manager");
                DLCManager.Initialize();

                Debug.Log("Waiting for the DLC manager to initialize");
                while(!DLCManager.Initialized && DLCManager.InitializeErrorMessage == null)
                {
                    yield return null;
                }
            }

            if(!DLCManager.Initialized)
            {
                Debug.LogWarning("The DLC manager did not initialize.");
            }
        }

        /// <summary>
        /// The buy, download and restore coroutines share one shape. They wait for
        /// InitializeManager when needed, then act only if the manager came up, and otherwise end
        /// silently.
        /// </summary>
        private IEnumerator InitializeAndBuy(Product product)
        {
            if(!DLCManager.Initialized)
            {
                yield return StartCoroutine(InitializeManager());
            }

            if(DLCManager.Initialized)
            {
                var result = DLCHelper.PurchaseProduct(product);
                Debug.Log("PurchaseProduct returned " + result);
            }
        }

        private IEnumerator InitializeAndDownload(Product product)
        {
            if(!DLCManager.Initialized)
            {
                yield return StartCoroutine(InitializeManager());
            }

            if(DLCManager.Initialized)
            {
                var result = DLCHelper.DownloadProduct(product);
                Debug.Log("DownloadProduct returned " + result);
            }
        }

        private IEnumerator InitializeAndRestorePurchases()
        {
            // Statuses are cleared before initialization is attempted, so they are cleared even if
            // the store never connects.
            DLCManager.ClearAllStatuses();

            if(!DLCManager.Initialized)
            {
                yield return StartCoroutine(InitializeManager());
            }

            if(DLCManager.Initialized)
            {
                DLCHelper.RestorePurchases();
            }
        }

        private IEnumerator InitializeAndForceFinishPendingTransactions()
        {
            if(!DLCManager.Initialized)
            {
                yield return StartCoroutine(InitializeManager());
            }

            if(DLCManager.Initialized)
            {
            }
        }
    }
}
