/*
 * Wraps OpenIAB in-app billing behind futures and a per-SKU cache of stored, reactive purchase
 * flags. Billing support is detected once. Inventory queries and purchases each go through their
 * own one-at-a-time queue and wait for that result. They attach temporary handlers to OpenIAB's
 * global events and detach them when done. Global handlers attached in the static constructor also
 * feed every purchase, inventory and restore event into the cache, whichever caller started it.
 */
namespace com.beltelor.LORVARELGame {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using com.beltelor.LORVARELLib;
  using com.beltelor.LORVARELLib.Components;
  using com.beltelor.LORVARELLib.Concurrent;
  using com.beltelor.LORVARELLib.Data;
  using com.beltelor.LORVARELLib.Extensions;
  using com.beltelor.LORVARELLib.Functional;
  using com.beltelor.LORVARELLib.Logger;
  using com.beltelor.LORVARELLib.Reactive;
  using com.beltelor.LORVARELLib.Retry;
  using OnePF;
  using UnityEngine;
  using Log = com.beltelor.LORVARELLib.Logger.Log;

  public static class TLPIAB {
    public struct SKUWithPurchase {
      public readonly SkuDetails sku;
      public readonly Option<Purchase> purchase;

      public SKUWithPurchase(SkuDetails sku, Option<Purchase> purchase) {
        this.sku = sku;
        this.purchase = purchase;
      }

      public bool isPurchased {
        // True only for a present purchase with PurchaseState 0; a missing purchase gives false.
        get {
          return purchase
          .map(p => p.PurchaseState == 0)
          .getOrElse(false);
        }
      }
    }

    /// <summary>
    /// The purchased flag is kept under "purchase|" plus the SKU and mirrored in a reactive value
    /// that starts from the stored one.
    /// </summary>
    public class SimplePurchase {
      public readonly string sku;
      readonly PrefValue.Val<bool> perfVal;
      readonly RxRef<bool> purchasedRef;

      public IRxVal<bool> purchadedVal { get { return purchasedRef; } }

      public IRxRef<Option<SkuDetails>> details = RxRef.a(F.none<SkuDetails>());

      public SimplePurchase(string sku) {
        this.sku = sku;
        perfVal = PrefValue.boolean("purchase|" + sku, false);
        purchasedRef = new RxRef<bool>(perfVal.read);
      }

      /// <summary>
      /// Writes the stored value first and then the reactive one, so both stay equal.
      /// </summary>
      public void applyPurchased(bool purchased) {
        perfVal.write(purchased);
        purchasedRef.value = purchased;
      }
    }

    /// <summary>
    /// Completed by whichever billing-support event arrives first; queries and purchases wait on
    /// it.
    /// </summary>
    public static Future<bool> billingSupported;
    static Promise<bool> billingSupportedPromise;

    /// <summary>
    /// When billing is unsupported or retries run out, the query succeeds with an empty collection.
    /// Only a failure without the retryable response code completes with an error.
    /// </summary>
    static readonly ASyncOneAtATimeQueue<string[], ReadOnlyCollection<SKUWithPurchase>> querySKUsQueue =
    new ASyncOneAtATimeQueue<string[], ReadOnlyCollection<SKUWithPurchase>>(
      "[TLPIAB] querySKUs",
      (skus, promise) => {
        billingSupported.onSuccess(supported => {
          if (! supported) {
            promise.completeSuccess(new ReadOnlyCollection<SKUWithPurchase>(new List<SKUWithPurchase>()));
          }
          else {
            // Declared first so the handlers can capture it; it is assigned before any handler is
            // subscribed.
            Action unsubscribe = null;

            // Runs when retrying gives up: it detaches the handlers, reports the message cut to
            // 500 characters and resolves with an empty list.
            var retry = new Retry<string>(5, 2, () => OpenIAB.queryInventory(skus), msg => {
              unsubscribe();
              LORVARELGame.instance.analytics.Event(
                "TLPIAB", "querySKUs error", msg.trimTo(500)
              );
              Log.info(msg);
              promise.completeSuccess(F.emptyList<SKUWithPurchase>().AsReadOnly());
            });

            // The handlers sit on global events, so each detaches both first; otherwise a later
            // query's event would reach this completed promise.
            Action<Inventory> onSuccess = inventory => {
              unsubscribe();
              if (Log.isDebug) {
                Log.rdebug("[TLPIAB] querySKUs: " + skus.asString());
                Log.rdebug("[TLPIAB] inventory: " + inventory);
              }
              registerInventory(inventory);
              // Keeps only SKUs that have details, in request order. Querying "a" and "b" when
              // only "a" has details gives one entry, with its purchase if any.
              var returnData = skus
              .Where(inventory.HasDetails)
              .Select(sku => new SKUWithPurchase(inventory.GetSkuDetails(sku), inventory.GetPurchase(sku).opt()))
              .ToList();
              promise.completeSuccess(new ReadOnlyCollection<SKUWithPurchase>(returnData));
            };
            Action<string> onFailure = error => {
              Fn<string> messageGen = () => 
                string.Format(
                  "Querying for skus {0} failed with {1}",
                  skus.asString(), error
                );
              // Only this response is retried; any other failure ends the query with an error.
              if (error.Contains("(response: 6:Error)")) {
                retry.failure(messageGen);
              }
              else {
                promise.completeError(new Exception(messageGen()));
                unsubscribe();
              }
            };
            unsubscribe = (() => {
              OpenIABEventManager.queryInventorySucceededEvent -= onSuccess;
              OpenIABEventManager.queryInventoryFailedEvent -= onFailure;
            });

            OpenIABEventManager.queryInventorySucceededEvent += onSuccess;
            OpenIABEventManager.queryInventoryFailedEvent += onFailure;

            retry.start();
          }
        });
      }
    );

    /// <summary>
    /// Resolves to the purchase; to none for a cancel or an unknown product; to a purchase built
    /// from the SKU when the item is already owned; or to an error.
    /// </summary>
    static readonly ASyncOneAtATimeQueue<string, Option<Purchase>> purchaseProductQueue =
    new ASyncOneAtATimeQueue<string, Option<Purchase>>(
      "[TLPIAB] purchaseProduct", (sku, promise) => {
        billingSupported.onSuccess(supported => {
          if (! supported) {
            promise.completeError(new Exception("Billing not supported"));
          }
          else {
            Action unsubscribe = null;

            Action<Purchase> onSuccess = purchase => {
              unsubscribe();
              LORVARELGame.instance.analytics.Event(
                "TLPIAB", "purchaseProductQueue success", sku.trimTo(500)
              );
              promise.completeSuccess(F.some(purchase));
            };
            Action<int, string> onFailure = (errorNo, error) => {
              unsubscribe();
              var e = new Exception(string.Format(
                "Purchasing {0} failed with {1} ({2})", sku, error, errorNo
              ));
              LORVARELGame.instance.analytics.Event(
                "TLPIAB", "purchaseProductQueue error", e.Message.trimTo(500)
              );
              // Cancel or unknown product.
              if (errorNo == -1005 || errorNo == -1002 || errorNo == 6) {
                // Billing was cancelled, it's an error, but we will still continue
                // normal flow, because server might know about it.
                promise.completeSuccess(F.none<Purchase>());
              }
              // Item already owned
              else if (errorNo == 7) {
                // We don't know if purchase is owned or not, since user might have
                // reinstalled the game. We will silently ignore this error so OpenIAB
                // doesn't push us another failure later, then we will check inventory,
                // so OpenIAB knows whether it the item is owned or not.
                Log.info(e);
                promise.completeSuccess(OnePF.Purchase.CreateFromSku(sku).some());
              }
              else {
                Log.error(e);
                promise.completeError(e);
              }
            };
            unsubscribe = (() => {
              OpenIABEventManager.purchaseSucceededEvent -= onSuccess;
              OpenIABEventManager.purchaseFailedEvent -= onFailure;
            });

            OpenIABEventManager.purchaseSucceededEvent += onSuccess;
            OpenIABEventManager.purchaseFailedEvent += onFailure;

            // Success also reaches registerPurchase, attached in the static constructor, which
            // updates the stored flag.
            OpenIAB.purchaseProduct(sku);
          }
        });
      }
    );

    /// <summary>
    /// SimplePurchase per SKU, created lazily by getPurchase, including for each SKU seen in
    /// events.
    /// </summary>
    static readonly Dictionary<string, SimplePurchase> purchases = new Dictionary<string, SimplePurchase>();

    /// <summary>
    /// billingSupported is created before initListeners because its handlers complete
    /// billingSupportedPromise.
    /// </summary>
    static TLPIAB() {
      billingSupported = Future.a<bool>(promise => billingSupportedPromise = promise);
      OpenIABEventManager.purchaseSucceededEvent += registerPurchase;
      OpenIABEventManager.queryInventorySucceededEvent += registerInventory;
      OpenIABEventManager.transactionRestoredEvent += registerPurchaseRestored;
      initListeners();
    }

    public static bool initialized { get; private set; }

    /// <summary>
    /// Initializes OpenIAB with the given public key.
    /// </summary>
    public static void init(string publicKey, Action<Options> modifyOptions = null) {
      // The flag is set before OpenIAB.init, so even a call that throws there blocks any later
      // call.
      if (initialized) throw new IllegalStateException("[TLPIAB] already inited");
      initialized = true;

      OpenIAB.enableDebugLogging(Log.isDebug, "[TLPIAB]");

      var options = new Options {
        prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE },
        availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE },
        verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING,
        storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT,
      };
      options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, publicKey);
      // Runs after the defaults and the Google key are set, so it can replace them; initIOS uses
      // this to switch both store lists to iOS.
      if (modifyOptions != null) modifyOptions(options);
      OpenIAB.init(options);
    }

    public static void initIOS() {
      init("", options => {
        options.prefferedStoreNames = new string[] { OpenIAB_iOS.STORE };
        options.availableStoreNames = new string[] { OpenIAB_iOS.STORE };
      });
    }

    /// <summary>
    /// One-shot: the first support event detaches both handlers and completes billingSupported with
    /// true or false.
    /// </summary>
    static void initListeners() {
      Action unsubscribe = null;

      Action
      onBillingSupported = () => {
        unsubscribe();
        if (Log.isInfo) Log.info("[TLPIAB] Billing is supported.");
        billingSupportedPromise.completeSuccess(true);
      };
      Action<string>
      onBillingNotSupported = error => {
        unsubscribe();
        if (Log.isInfo) Log.info("[TLPIAB] Billing is not supported: " + error);
        billingSupportedPromise.completeSuccess(false);
      };
      unsubscribe = () => {
        OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
      };

      OpenIABEventManager.billingSupportedEvent += onBillingSupported;
      OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
      
      new GameObject().AddComponent<OpenIABEventManager>();
    }
    
    // Inventory
    public static Future<bool> querySKUpurchased(string sku) {
      // Gives false when the SKU is absent from the result, as also happens when billing is
      // unsupported or the query gave up.
      return querySKUs(sku).map(_ => 
        _.find(a => a.sku.Sku == sku).fold(false, a => a.isPurchased));
    }

    public static Future<ReadOnlyCollection<SKUWithPurchase>> querySKUs(params string[] skus) {
      return querySKUsQueue.query(skus);
    }
    
    public static Future<Option<Purchase>> purchaseProduct(string sku) {
      return purchaseProductQueue.query(sku);
    }

    /// <summary>
    /// Keeps only purchases with PurchaseState 0. An error is logged and becomes none, so the
    /// result succeeds whenever the source completes.
    /// </summary>
    public static Future<Option<Purchase>> purchased(this Future<Option<Purchase>> fgp) {
      return Future.a<Option<Purchase>>(
        p => fgp.onComplete(
          t => t.voidFold(
            opt => p.completeSuccess(
              opt.filter(gp => gp.PurchaseState == 0)
            ),
            e => {
              p.completeSuccess(F.none<Purchase>());
              Log.error(e);
            }
          )
        )
      );
    }

    public static SimplePurchase getPurchase(string sku, bool queryIfNotFound = true) {
      if (string.IsNullOrEmpty(sku)) {
        throw new Exception("[TLPIAB] sku cannot be empty");
      }

      // First access creates the entry and by default starts a query whose future is dropped. Its
      // result arrives through the global inventory handler.
      if (!purchases.ContainsKey(sku)) {
        purchases.Add(sku, new SimplePurchase(sku));

        if (queryIfNotFound) {
          querySKUs(sku);
        }
      }
      return purchases[sku];
    }

    static void registerPurchase(Purchase purchase) {
      // Any state other than 0 writes false, clearing a stored true.
      getPurchase(purchase.Sku).applyPurchased(purchase.PurchaseState == 0);
    }

    static void registerInventory(Inventory inventory) {
      foreach (SkuDetails sku in inventory.GetAllAvailableSkus()) {
        getPurchase(sku.Sku).details.value = F.some(sku);
      }

      foreach (Purchase purchase in inventory.GetAllPurchases()) {
        registerPurchase(purchase);
      }
    }

    static void registerPurchaseRestored(string sku) {
      getPurchase(sku).applyPurchased(true);
    }

    public static IRxVal<bool> purchaseState(string sku) {
      return getPurchase(sku).purchadedVal;
    }

    /// <summary>
    /// Query IAB about all purchases that we have sku's to.
    /// </summary>
    public static void queryAllPurchases() {
      // Covers only SKUs cached so far; with none, it queries an empty array.
      querySKUs(purchases.Keys.ToArray());
    }

    public static void restorePurchases() {
      OpenIAB.restoreTransactions();
    }
  }
}
