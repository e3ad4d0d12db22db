/*
 * Keeps one persistent object that connects the product data model to the Unibill billing library
 * and holds a per-product status string for the store screens. The first instance to wake loads
 * the product data into DLCHelper, subscribes its handlers to the billing events and registers
 * every available product with the library. The ready callback sets the initialized flag.
 * Purchase, cancel, failure and download callbacks map a library item id back to a product, update
 * or clear its status, and most of them rebuild DLCHelper's playable deck cache so the lists of
 * playable decks follow the new purchase or download state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unibill;
using Unibill.Impl;

namespace Handelabra.Sentinels.View
{
	public class DLCManager : MonoBehaviour
	{
		[NonSerialized]
		private static DLCManager s_instance;
		
		#region Properties
		
		public TextAsset ProductData;

        [NonSerialized]
        private bool m_bInitialized = false;
		
		#endregion
		
		#region Static Fields
		
		static public string InitializeErrorMessage = null;

		[NonSerialized]
        public static bool HasPlayerVisitedDLCStore = false;
		
		#endregion
		
		#region Data members
		
        [NonSerialized]
		private Dictionary<string, string> _productStatus = new Dictionary<string, string>();

		#endregion
		
		#region Either methods
		
		static private DLCManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					// A freshly added component has no ProductData assigned, so its Awake claims
					// s_instance but never subscribes or initializes; an instance created here
					// reports Initialized as false.
					DLCManager result = new GameObject(typeof(DLCManager).Name).AddComponent<DLCManager>();
					
					return result;
				}
				else
				{
					return s_instance;
				}
			}
		}

		public static bool Initialized
		{
			get
			{
				// Reading this property can create the manager object through Instance.
				return Instance.m_bInitialized;
			}
		}
		
		// Awake is called when the script instance is being loaded.
		private void Awake()
		{
			// A second copy, for example one in a scene loaded again, destroys itself so the first
			// instance's subscriptions and statuses stay in use.
			if (s_instance != null)
			{
				Destroy(gameObject);
				return;
			}
			s_instance = this;
			
			// Keeps the status dictionary and event subscriptions alive across scene loads.
			DontDestroyOnLoad(gameObject);
			
			if (ProductData != null)
			{
				// This has to run before Initialize, which reads AvailableProducts from the model
				// it creates.
				DLCHelper.InitializeProductDataModel(ProductData);
				Unibiller.onBillerReady += onUnibillerReady;
				Unibiller.onTransactionsRestored+= onUnibillerTransactionsRestored;
				Unibiller.onPurchaseCancelled += onUnibillerCancelled;
				Unibiller.onPurchaseFailed += onUnibillerFailed;
				Unibiller.onPurchaseCompleteEvent += onUnibillerPurchased;
				Unibiller.onPurchaseDeferred += onUnibillerDeferred;
				Unibiller.onDownloadProgressedEvent += onUnibillerDownloadProgressedEvent;
				Unibiller.onDownloadFailedEvent += onUnibillerDownloadFailedEvent;
				Unibiller.onDownloadCompletedEventString += onUnibillerDownloadCompletedEventString;

				Initialize();
			}
		}
		
		// Start is called just before any of the Update methods is called the first time.
		void Start()
		{
			
		}

		static public void Initialize()
		{
			// The flag stays false after a critical error, so calling this again retries
			// initialisation and clears the previous error message first.
			if (!DLCManager.Initialized)
			{
				DLCManager.InitializeErrorMessage = null;
                IEnumerable<Product> products = DLCHelper.ProductDataModel.AvailableProducts;
                // Each available product is registered under its library identifier as a
                // non-consumable item.
                IEnumerable<ProductDefinition> productDefinitions = products.Select(p => new ProductDefinition(p.UnibillIdentifier, PurchaseType.NonConsumable));
                Unibiller.Initialise(new List<ProductDefinition>(productDefinitions));
			}
		}
		
		static public void SetStatusForProduct(string productIdentifier, string status)
		{
			// Overwrites any earlier status; callbacks pass null to clear it, and
			// GetStatusForProduct returns null in that case too.
			DLCManager.Instance._productStatus[productIdentifier] = status;
		}
		
		static public string GetStatusForProduct(string productIdentifier)
		{
			string result;
			// For a product with no entry, TryGetValue leaves result null.
			DLCManager.Instance._productStatus.TryGetValue(productIdentifier, out result);
			return result;
		}
		
		static public void ClearAllStatuses()
		{
			DLCManager.Instance._productStatus.Clear();
		}
		
        // This function is called when the object
        // becomes enabled.
        private void OnEnable()
        {
			// Lets an instance that is enabled before any other has woken take the singleton slot.
			if (s_instance == null)
			{
				s_instance = this;
			}

			if (m_bInitialized == false) return;
        }

		// This function is called when the script instance
        // is being destroyed
        private void OnDestroy()
        {
			// Make sure ours is destroyed, not the other GameObject
			if (s_instance != this) return;
			// Clearing the slot means the next access through Instance creates a new,
			// uninitialized object.
			s_instance = null;
			
			if (m_bInitialized == false) return;
        }
		
		// Update is called every frame, if the MonoBehaviour is enabled.
		private void Update()
		{
			if (m_bInitialized == false) return;
		}
		
		#endregion
		
		#region Unibill callbacks

        private void onUnibillerReady(UnibillState state)
		{
			Debug.Log("onBillerReady: " + state);
            // Any state other than CRITICAL_ERROR counts as ready, so the store works even if the
            // library reports lesser problems.
            m_bInitialized = (state != UnibillState.CRITICAL_ERROR);
			if (!m_bInitialized)
			{
				InitializeErrorMessage = "Could not connect to the store. Make sure you are connected to the Internet.";
			}
			else
            {
                InitializeErrorMessage = null;
            }
            
		}

		private void onUnibillerTransactionsRestored (bool success)
		{
			Debug.Log("Transactions restored: " + success);

            // A restore can change purchase counts, so decks from restored expansions become
            // playable only after this rebuild.
            DLCHelper.UpdatePlayableDeckCache();
		}
		
		private void onUnibillerPurchased (PurchaseEvent e)
		{
			Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
			Debug.Log (string.Format ("{0} has now been purchased {1} times.", e.PurchasedItem.Id, Unibiller.GetPurchaseCount (e.PurchasedItem)));
			
			Product product = DLCHelper.ProductDataModel.FindProductByUnibillerID(e.PurchasedItem.Id);
			if (product != null)
			{
                // Only products that have a download size fetch content after purchase; the status
                // is cleared at once, and later download progress events set it again.
                if (product.DownloadSize != null)
                {
				    Unibiller.DownloadContent(e.PurchasedItem.Id, e.PurchasedItem);
                }
                DLCManager.SetStatusForProduct(product.Identifier, null);
				Analytics.LogPurchaseTransactionCompleted(product);
			}
            DLCHelper.UpdatePlayableDeckCache();
		}
		
		private void onUnibillerCancelled (PurchasableItem item)
		{
			Debug.Log("Purchase cancelled: " + item.Id);
			
			Product product = DLCHelper.ProductDataModel.FindProductByUnibillerID(item.Id);
			if (product != null)
			{
                DLCManager.SetStatusForProduct(product.Identifier, null);
				Analytics.LogPurchaseTransactionCancelled(product);
			}

            DLCHelper.UpdatePlayableDeckCache();
		}
		
		private void onUnibillerDeferred (PurchasableItem item)
		{
			Debug.Log("Purchase deferred: " + item.Id);
		}
		
		private void onUnibillerFailed (PurchasableItem item)
		{
			Debug.Log("Purchase failed: " + item.Id);
			Product product = DLCHelper.ProductDataModel.FindProductByUnibillerID(item.Id);
			if (product != null)
			{
                DLCManager.SetStatusForProduct(product.Identifier, "Transaction failed.");
				Analytics.LogPurchaseTransactionFailed(product);
			}

            DLCHelper.UpdatePlayableDeckCache();
		}

		private void onUnibillerDownloadProgressedEvent (string itemId, int progress)
		{
			Debug.Log("Download: " + itemId + " " + progress);
			Product product = DLCHelper.ProductDataModel.FindProductByUnibillerID(itemId);
			if (product != null)
			{
				// A report of 99 or 100 shows the processing message; a report of 42 shows
				// "Downloading, 42% complete...".
				if (progress >= 99)
				{
					DLCManager.SetStatusForProduct(product.Identifier, "Processing files (may take several minutes)...");
				}
				else
				{
					DLCManager.SetStatusForProduct(product.Identifier, string.Format("Downloading, {0}% complete...", progress));
				}
			}
		}

		private void onUnibillerDownloadFailedEvent (string itemId, string message)
		{
			Debug.LogError("Download of " + itemId + " failed: " + message);
			Product product = DLCHelper.ProductDataModel.FindProductByUnibillerID(itemId);
			if (product != null)
			{
                // The failure message stays as the product's status until another event or a new
                // purchase or download attempt replaces it.
                DLCManager.SetStatusForProduct(product.Identifier, "Download failed: " + message);
			}

            DLCHelper.UpdatePlayableDeckCache();
		}
		
		private void onUnibillerDownloadCompletedEventString (string itemId, string dir)
		{
			Debug.Log("Completed download: " + itemId + " in directory " + dir);

			Product product = DLCHelper.ProductDataModel.FindProductByUnibillerID(itemId);
			if (product != null)
			{
                DLCManager.SetStatusForProduct(product.Identifier, null);
				Analytics.LogPurchaseDownloadCompleted(product);
			}

            // Downloaded bundles are checked again here, so their version is read and the
            // expansion's decks can join the playable set.
            DLCHelper.UpdatePlayableDeckCache();
		}

		#endregion

        #region Utility

        [NonSerialized]
        private string _productIdentifierForNextEvent = null;

        #endregion
	}
}
