// Stand-in for OpenIAB's Unity plugin (namespace OnePF). Billing is supported; an inventory query
// answers the queried SKUs with their details and no purchase; a purchase fails as cancelled
// (unpaid). Only a test's own call marks a SKU owned or makes a call fail. Events come on the next frame;
// like TLPIAB's state, answers on their way outlive Player.reset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF {
  public static class OpenIAB {
    public const int CANCELLED = -1005, ITEM_ALREADY_OWNED = 7;
    static readonly HashSet<string> owned = new HashSet<string>();
    static string queryError;
    static int queryFailures;
    static Tuple<int, string> purchaseFailure;
    public static bool debugLogging;
    static readonly List<Action> answers = new List<Action>();

    static OpenIAB() {
      Player.afterFrame += () => {
        List<Action> now;
        lock (answers) {
          now = answers.ToList();
          answers.Clear();
        }
        foreach (var answer in now) {
          try { answer(); }
          catch (Exception e) { Debug.LogException(e); }
        }
      };
      Player.onReset += () => {
        lock (owned) owned.Clear();
        queryFailures = 0;
        purchaseFailure = null;
      };
    }

    /// <summary>For tests: the SKU counts as bought from now on.</summary>
    public static void testMarkOwned(string sku) { lock (owned) owned.Add(sku); }

    /// <summary>For tests: the next inventory queries fail with the message.</summary>
    public static void testFailQueries(string error, int times = 1) {
      queryError = error;
      queryFailures = times;
    }

    /// <summary>For tests: the next purchase fails with the code and message.</summary>
    public static void testFailNextPurchase(int code, string error) { purchaseFailure = Tuple.Create(code, error); }

    /// <summary>
    /// The tag is dropped and only the flag is kept, whereas OpenIAB hands both to its native
    /// plugin.
    /// </summary>
    public static void enableDebugLogging(bool enabled, string tag = "OpenIAB") { debugLogging = enabled; }

    /// <summary>
    /// The options are never read, so store keys, preferred stores and verify mode change nothing
    /// here, unlike OpenIAB, which uses them to pick and check a store before reporting billing
    /// support.
    /// </summary>
    public static void init(Options options) { send(OpenIABEventManager.billingSupported); }

    public static void queryInventory(string[] skus) {
      if (queryFailures > 0) {
        queryFailures--;
        var error = queryError;
        send(() => OpenIABEventManager.queryInventoryFailed(error));
        return;
      }
      List<Purchase> purchases;
      lock (owned) purchases = owned.Select(Purchase.CreateFromSku).ToList();
      // Every queried SKU gets details, even one no store lists, while OpenIAB returns details
      // only for products the store knows.
      var inventory = new Inventory(skus.Select(sku => new SkuDetails(sku)), purchases);
      send(() => OpenIABEventManager.queryInventorySucceeded(inventory));
    }

    public static void purchaseProduct(string sku) {
      bool isOwned;
      lock (owned) isOwned = owned.Contains(sku);
      var failure = purchaseFailure ?? (isOwned
        ? Tuple.Create(ITEM_ALREADY_OWNED, "Item Already Owned")
        : Tuple.Create(CANCELLED, "User canceled"));
      purchaseFailure = null;
      send(() => OpenIABEventManager.purchaseFailed(failure.Item1, failure.Item2));
    }

    public static void restoreTransactions() {
      List<string> skus;
      lock (owned) skus = owned.ToList();
      foreach (var sku in skus) send(() => OpenIABEventManager.transactionRestored(sku));
    }

    static void send(Action action) { lock (answers) answers.Add(action); }
  }

  public class OpenIABEventManager : MonoBehaviour {
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, transactionRestoredEvent;
    public static event Action<Inventory> queryInventorySucceededEvent;
    public static event Action<Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;

    internal static void billingSupported() { billingSupportedEvent?.Invoke(); }
    internal static void queryInventorySucceeded(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
    internal static void queryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
    internal static void purchaseFailed(int code, string error) { purchaseFailedEvent?.Invoke(code, error); }
    internal static void transactionRestored(string sku) { transactionRestoredEvent?.Invoke(sku); }
  }

  public class Options {
    public string[] prefferedStoreNames = new string[0], availableStoreNames = new string[0];
    public OptionsVerifyMode verifyMode;
    public SearchStrategy storeSearchStrategy;
    public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
  }

  public enum OptionsVerifyMode { VERIFY_EVERYTHING }
  public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

  public static class OpenIAB_Android {
    public const string STORE_GOOGLE = "com.google.play";
  }

  public static class OpenIAB_iOS {
    public const string STORE = "appstore";
  }

  public class Purchase {
    public string Sku { get; private set; }
    /// <summary>0 is purchased.</summary>
    public int PurchaseState { get; private set; }

    public static Purchase CreateFromSku(string sku) => new Purchase { Sku = sku };
    public override string ToString() => $"Purchase({Sku}, state {PurchaseState})";
  }

  public class SkuDetails {
    public string Sku { get; private set; }
    public SkuDetails(string sku) { Sku = sku; }
    public override string ToString() => $"SkuDetails({Sku})";
  }

  public class Inventory {
    readonly Dictionary<string, SkuDetails> details;
    readonly Dictionary<string, Purchase> purchases;

    internal Inventory(IEnumerable<SkuDetails> details, IEnumerable<Purchase> purchases) {
      this.details = details.GroupBy(d => d.Sku).ToDictionary(g => g.Key, g => g.First());
      this.purchases = purchases.ToDictionary(p => p.Sku);
    }

    public bool HasDetails(string sku) => details.ContainsKey(sku);
    public SkuDetails GetSkuDetails(string sku) => details.TryGetValue(sku, out var d) ? d : null;
    public Purchase GetPurchase(string sku) => purchases.TryGetValue(sku, out var p) ? p : null;
    public List<SkuDetails> GetAllAvailableSkus() => details.Values.ToList();
    public List<Purchase> GetAllPurchases() => purchases.Values.ToList();
    public override string ToString() =>
      $"Inventory(details: [{string.Join(", ", details.Keys)}], purchases: [{string.Join(", ", purchases.Keys)}])";
  }
}
