// Stand-in for Unibill, the in-app purchase and DLC download library. It answers unpaid: the store
// reports ready, but nothing is owned, every purchase attempt fails (onPurchaseFailed), restoring
// finds nothing and no content is ever downloaded (onDownloadFailedEvent). Only a test's own call
// to Unibiller.MarkOwnedForTest sets a product as owned.
using System;
using System.Collections.Generic;
using Unibill;

public class PurchasableItem
{
    public PurchasableItem(string id)
    {
        this.Id = id;
    }

    public string Id { get; private set; }
    /// <summary>Title and price as the store gives them; the stand-in's store gives none.</summary>
    public string localizedTitle { get; private set; }
    public string localizedPriceString { get; private set; }
}

public static class Unibiller
{
    private static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
    private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchasableItem> onPurchaseDeferred;
    public static event Action<string, int> onDownloadProgressedEvent;
    public static event Action<string, string> onDownloadFailedEvent;
    public static event Action<string, string> onDownloadCompletedEventString;

    public static void Initialise(List<ProductDefinition> products)
    {
        foreach (ProductDefinition product in products)
        {
            items[product.Id] = new PurchasableItem(product.Id);
        }
        if (onBillerReady != null)
        {
            onBillerReady(UnibillState.SUCCESS);
        }
    }

    /// <summary>Test hook, used by nothing in the game: marks the product as bought once.</summary>
    public static void MarkOwnedForTest(string productId)
    {
        purchaseCounts[productId] = 1;
    }

    public static PurchasableItem GetPurchasableItemById(string id)
    {
        PurchasableItem item;
        items.TryGetValue(id, out item);
        return item;
    }

    public static int GetPurchaseCount(string id)
    {
        int count;
        purchaseCounts.TryGetValue(id, out count);
        return count;
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        return GetPurchaseCount(item.Id);
    }

    /// <summary>No payment can be taken, so the attempt is reported as failed.</summary>
    public static void initiatePurchase(string id, string developerPayload)
    {
        if (onPurchaseFailed != null)
        {
            onPurchaseFailed(GetPurchasableItemById(id) ?? new PurchasableItem(id));
        }
    }

    /// <summary>The store holds no earlier purchases, so nothing is restored.</summary>
    public static void restoreTransactions()
    {
        if (onTransactionsRestored != null)
        {
            onTransactionsRestored(true);
        }
    }

    /// <summary>There is no download server, so the download is reported as failed.</summary>
    public static void DownloadContent(string id, PurchasableItem item)
    {
        if (onDownloadFailedEvent != null)
        {
            onDownloadFailedEvent(id, "No download service is available.");
        }
    }

    /// <summary>Nothing is ever downloaded, so there is no content and no content folder.</summary>
    public static bool IsContentDownloaded(string id)
    {
        return false;
    }

    public static void DeleteDownloadedContent(string id)
    {
    }

    public static string GetDownloadableContentPathFor(string id)
    {
        return null;
    }
}

namespace Unibill
{
    public enum UnibillState { SUCCESS, CRITICAL_ERROR }

    public enum PurchaseType { NonConsumable }

    public class ProductDefinition
    {
        public ProductDefinition(string id, PurchaseType type)
        {
            this.Id = id;
            this.Type = type;
        }

        public string Id { get; private set; }
        public PurchaseType Type { get; private set; }
    }

    public class PurchaseEvent
    {
        public PurchaseEvent(PurchasableItem purchasedItem)
        {
            this.PurchasedItem = purchasedItem;
        }

        public PurchasableItem PurchasedItem { get; private set; }
    }
}
