/*
 * Wraps Unity In-App Purchasing for a store that sells four star packs and a remove-ads item. It
 * registers each product under a general id mapped to its App Store and Google Play ids, starts
 * asynchronous initialization, and then serves localized prices, purchase requests and Apple
 * restores. The static controller and extension references filled in by OnInitialized are shared
 * state that every price, buy and restore call checks first, so those calls only work after that
 * callback has arrived. Completed and restored transactions arrive in ProcessPurchase. It matches
 * the general id, grants stars or ad removal, and reports the sale to Tenjin and GameAnalytics
 * with the Google Play receipt fields when they can be parsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using GameAnalyticsSDK;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every Purchaser instance sees the same connection. It is assigned only in
    /// OnInitialized, and Start uses its null state to decide whether to begin initialization.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    /// <summary>
    /// Also assigned only in OnInitialized. IsInitialized requires it together with the controller,
    /// and RestorePurchases fetches the Apple extension from it.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Set only by a Purchaser whose Start runs while the controller is still null. Other scripts
    /// such as SettingsController reach the store through it, so it stays null until that Start has
    /// run.
    /// </summary>
    public static Purchaser Instance { get; private set; }

    static System.Action<bool> eh;
    private static string playPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Mac App Store Connect, etc.)

    public static string kProductIDSmallPack = "SmallPack";
    /// <summary>
    /// Each general id, like SmallPack above, is used in three places: it is the key the builder
    /// registers, the key WithID looks up, and the value ProcessPurchase compares ordinally against
    /// definition.id. A rename must stay consistent across all three.
    /// </summary>
    public static string kProductIDMediumPack = "MediumPack";
    public static string kProductIDLargePack = "LargePack";
    public static string kProductIDXLargePack = "XLargePack";
    public static string kProductIDRemoveAds = "RemoveAds";

    // iOS
    public static string kProductIDSmallPackiOS = "CrosswordCakes.SmallStarPack";
    /// <summary>
    /// Each store-specific id is paired with its store name in InitializePurchasing, and Unity
    /// Purchasing resolves the one for the running store. The rest of the class keeps using the
    /// general ids.
    /// </summary>
    public static string kProductIDMediumPackiOS = "CrosswordCakes.MediumStarPack";
    public static string kProductIDLargePackiOS = "CrosswordCakes.LargeStarPack";
    public static string kProductIDXLargePackiOS = "CrosswordCakes.XLargeStarPack";
    public static string kProductIDRemoveAdsiOS = "CrosswordCakes.RemoveAds";

    // Google Play Store
    public static string kProductIDSmallPackGoogle = "com.pelbelio.crosswordcakes.smallstarpack";
    /// <summary>
    /// Besides their store role, the Google Play ids are the product ids passed to Tenjin in
    /// ProcessPurchase.
    /// </summary>
    public static string kProductIDMediumPackGoogle = "com.pelbelio.crosswordcakes.mediumstarpack";
    public static string kProductIDLargePackGoogle = "com.pelbelio.crosswordcakes.largestarpack";
    public static string kProductIDXLargePackGoogle = "com.pelbelio.crosswordcakes.xlargestarpack";
    public static string kProductIDRemoveAdsAndroid = "com.pelbelio.crosswordcakes.removeads";

    /// <summary>
    /// Only a Purchaser that starts while the controller is still null begins initialization,
    /// becomes Instance and is kept across scene loads. One that starts after OnInitialized has
    /// filled the controller does none of this.
    /// </summary>
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
            // Assigned while setup is still asynchronous, so Instance can exist while prices
            // return the fallback text and purchases are refused.
            Instance = this;

            DontDestroyOnLoad(this);
        }
    }


    /// <summary>
    /// Registers the five products and hands the configuration to Unity Purchasing. The early
    /// return only stops re-registration after OnInitialized has arrived; a second call made before
    /// that callback still proceeds.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.

        builder.AddProduct(kProductIDSmallPack, ProductType.Consumable, new IDs(){
            { kProductIDSmallPackiOS, AppleAppStore.Name },
            { kProductIDSmallPackGoogle, GooglePlay.Name },
        });
        builder.AddProduct(kProductIDMediumPack, ProductType.Consumable, new IDs(){
            { kProductIDMediumPackiOS, AppleAppStore.Name },
            { kProductIDMediumPackGoogle, GooglePlay.Name },
        });
        builder.AddProduct(kProductIDLargePack, ProductType.Consumable, new IDs(){
            { kProductIDLargePackiOS, AppleAppStore.Name },
            { kProductIDLargePackGoogle, GooglePlay.Name },
        });
        builder.AddProduct(kProductIDXLargePack, ProductType.Consumable, new IDs(){
            { kProductIDXLargePackiOS, AppleAppStore.Name },
            { kProductIDXLargePackGoogle, GooglePlay.Name },
        });

        // RemoveAds is the only non-consumable, so the store keeps it as a lasting entitlement
        // that RestorePurchases can bring back. The four star packs are consumables and can be
        // bought repeatedly.
        builder.AddProduct(kProductIDRemoveAds, ProductType.NonConsumable, new IDs(){
            { kProductIDRemoveAdsiOS, AppleAppStore.Name },
            { kProductIDRemoveAdsAndroid, GooglePlay.Name },
        });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Every price, buy and restore path gates on this check. It becomes true only through the
    /// OnInitialized callback, never from InitializePurchasing itself.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // General

    public string GetSmallPackPrice()
    {
        // Get a reference to the localized price
        if (IsInitialized())
        {
            // Looks the product up by general id and returns the store-formatted price string for
            // the player's locale.
            return m_StoreController.products.WithID(kProductIDSmallPack).metadata.localizedPriceString;
        }
        else
        {
            // Returned whenever initialization has not completed or has failed, so callers always
            // receive a string rather than a lookup on a null controller.
            return "0.01";
        }
    }

    /// <summary>
    /// The remaining price getters have the same shape and differ only in the general id they look
    /// up.
    /// </summary>
    public string GetMediumPackPrice()
    {
        // Get a reference to the localized price
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(kProductIDMediumPack).metadata.localizedPriceString;
        }
        else
        {
            return "0.01";
        }
    }

    public string GetLargePackPrice()
    {
        // Get a reference to the localized price
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(kProductIDLargePack).metadata.localizedPriceString;
        }
        else
        {
            return "0.01";
        }
    }

    public string GetXLargePackPrice()
    {
        // Get a reference to the localized price
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(kProductIDXLargePack).metadata.localizedPriceString;
        }
        else
        {
            return "0.01";
        }
    }

    public string GetRemoveAdsPrice()
    {
        // Get a reference to the localized price
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(kProductIDRemoveAds).metadata.localizedPriceString;
        }
        else
        {
            return "0.01";
        }
    }



    /// <summary>
    /// Each Buy method gives a UI button a parameterless entry point. All of them pass their
    /// general id to BuyProductID.
    /// </summary>
    public void BuySmallPack()
    {
        BuyProductID(kProductIDSmallPack);
    }

    public void BuyMediumPack()
    {
        BuyProductID(kProductIDMediumPack);
    }

    public void BuyLargePack()
    {
        BuyProductID(kProductIDLargePack);
    }

    public void BuyXLargePack()
    {
        BuyProductID(kProductIDXLargePack);
    }
    public void BuyRemoveAds()
    {
        BuyProductID(kProductIDRemoveAds);
    }


    /// <summary>
    /// Starts a purchase only when the store is connected and the product resolved for this store
    /// is available. Every refusal is only logged, so callers get no return value. The outcome of
    /// an accepted request arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.

                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The callback only logs and changes no state. The player's restored entitlements
                // therefore depend entirely on the ProcessPurchase calls the restore triggers.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });

        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Only logs. Both references stay null, so prices keep returning the fallback text and every
    /// buy or restore call logs a failure; nothing here retries.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Runs for each completed or restored transaction. It first extracts Google Play purchase data
    /// from the receipt, then branches on the general id to grant the reward and report the sale.
    /// An unrecognized id grants nothing but is still reported back as complete.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // These stay null unless parsing succeeds, and in that case null is what Tenjin and
        // GameAnalytics receive.
        string PlayPurchaseJson = null;
        string PlayPurchaseSignature = null;
        string PlayPurchaseReceipt = null;

        // Any exception here is caught and only printed. A receipt with a different shape
        // therefore never blocks the reward below; the json and signature values simply stay null.
        try
        {
            // The receipt is a JSON wrapper whose Payload field holds a second JSON document as a
            // string. It is therefore parsed twice, and json and signature are read from the inner
            // document.
            var receiptWrapper = SimpleJSON.JSON.Parse(args.purchasedProduct.receipt);
            var payload = SimpleJSON.JSON.Parse(receiptWrapper["Payload"].Value);

            PlayPurchaseJson = payload["json"].Value;
            PlayPurchaseSignature = payload["signature"].Value;
        }

        catch
        {
            print("catch json parse error");
        }



        var facebookParams = new Dictionary<string, string>();
        facebookParams.Add("af_currency", args.purchasedProduct.metadata.isoCurrencyCode);
        facebookParams.Add("af_revenue", args.purchasedProduct.metadata.localizedPrice.ToString());
        facebookParams.Add("af_quantity", "1");

        // The ordinal comparison requires an exact, case-sensitive match with the general id
        // registered in InitializePurchasing. Because each branch tests a distinct id, their order
        // does not change which one runs.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDSmallPack, System.StringComparison.Ordinal))
        {

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            foreach (var p_Product in m_StoreController.products.all)
            {
                string ppReceipt = p_Product.receipt;
            }

            // Star packs set HasPurchased to 1 in PlayerPrefs; the RemoveAds branch does not.
            PlayerPrefs.SetInt("HasPurchased", 1);

            // Grants 100 stars. The other packs grant 440, 1200 and 1900 in the branches below.
            NewGameDataManager.AddStars(100);

            var instance = Tenjin.getInstance(Setup.TENJIN_API_KEY);

            // Reports quantity 1 and the localized price converted from decimal to double,
            // together with the Google Play json and signature parsed above.
            instance.Transaction(
                kProductIDSmallPackGoogle,
                args.purchasedProduct.metadata.isoCurrencyCode,
                1,
                (double)args.purchasedProduct.metadata.localizedPrice,
                null,
                PlayPurchaseJson,
                PlayPurchaseSignature
                );

            // The amount is the price times 100, cast to int. For example, 0.99 becomes 99, and
            // 1.999 is truncated by the cast to 199. Every branch, RemoveAds included, sends the
            // item type StarPack and the cart type default.
            GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode,
                (int)(args.purchasedProduct.metadata.localizedPrice * 100),
                "StarPack", args.purchasedProduct.definition.id, "default", PlayPurchaseJson, PlayPurchaseSignature);
        }

        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDMediumPack, System.StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            PlayerPrefs.SetInt("HasPurchased", 1);

            NewGameDataManager.AddStars(440);

            var instance = Tenjin.getInstance(Setup.TENJIN_API_KEY);

            instance.Transaction(
                kProductIDMediumPackGoogle,
                args.purchasedProduct.metadata.isoCurrencyCode,
                1,
                (double)args.purchasedProduct.metadata.localizedPrice,
                null,
                PlayPurchaseJson,
                PlayPurchaseSignature
                );

            GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode,
                (int)(args.purchasedProduct.metadata.localizedPrice * 100),
                "StarPack", args.purchasedProduct.definition.id, "default", PlayPurchaseJson, PlayPurchaseSignature);
        }

        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDLargePack, System.StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            PlayerPrefs.SetInt("HasPurchased", 1);

            NewGameDataManager.AddStars(1200);

            var instance = Tenjin.getInstance(Setup.TENJIN_API_KEY);

            instance.Transaction(
                kProductIDLargePackGoogle,
                args.purchasedProduct.metadata.isoCurrencyCode,
                1,
                (double)args.purchasedProduct.metadata.localizedPrice,
                null,
                PlayPurchaseJson,
                PlayPurchaseSignature
                );

            GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode,
                (int)(args.purchasedProduct.metadata.localizedPrice * 100),
                "StarPack", args.purchasedProduct.definition.id, "default", PlayPurchaseJson, PlayPurchaseSignature);
        }

        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDXLargePack, System.StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            PlayerPrefs.SetInt("HasPurchased", 1);

            NewGameDataManager.AddStars(1900);

            var instance = Tenjin.getInstance(Setup.TENJIN_API_KEY);

            instance.Transaction(
                kProductIDXLargePackGoogle,
                args.purchasedProduct.metadata.isoCurrencyCode,
                1,
                (double)args.purchasedProduct.metadata.localizedPrice,
                null,
                PlayPurchaseJson,
                PlayPurchaseSignature
                );

            GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode,
                (int)(args.purchasedProduct.metadata.localizedPrice * 100),
                "StarPack", args.purchasedProduct.definition.id, "default", PlayPurchaseJson, PlayPurchaseSignature);
        }

        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDRemoveAds, System.StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // RemoveAds grants no stars and leaves HasPurchased unchanged. As the only
            // non-consumable, it can also reach this branch when RestorePurchases replays earlier
            // transactions.
            NewGameDataManager.RemoveAds();

            var instance = Tenjin.getInstance(Setup.TENJIN_API_KEY);

            // Like the star packs, this reports the Google Play id rather than the general id.
            instance.Transaction(
                kProductIDRemoveAdsAndroid,
                args.purchasedProduct.metadata.isoCurrencyCode,
                1,
                (double)args.purchasedProduct.metadata.localizedPrice,
                null,
                PlayPurchaseJson,
                PlayPurchaseSignature
                );

            GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode,
                (int)(args.purchasedProduct.metadata.localizedPrice * 100),
                "StarPack", args.purchasedProduct.definition.id, "default", PlayPurchaseJson, PlayPurchaseSignature);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Returned on every path that finishes without throwing, unknown ids included. It tells
        // Unity Purchasing the transaction is finished, so it will not be delivered again. Any
        // reward must therefore already have been applied above.
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Logs the store-specific id rather than the general one, and changes no state.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

}
