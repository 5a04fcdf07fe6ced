/*
 * Sets up Unity IAP with every ID in GooglePlayShopData registered as a consumable, then turns
 * completed purchases into game rewards. Initialization is asynchronous: Unity calls
 * OnInitialized, which stores the controller and extension provider in static fields.
 * IsInitialized checks those fields before BuyProductID or RestorePurchases does anything.
 * ProcessPurchase maps a purchased ID to its index in GooglePlayShopData and uses the same index
 * in CloutPurchaseAmounts, so the two lists must stay aligned.
 */
using SelmeRel.WordsWithFam;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class WordsWithFamIAPManager : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Static, so the initialized state is shared by every instance and survives replacing the
    /// singleton.
    /// </summary>
    static IStoreController m_StoreController;          // The Unity Purchasing system.
    static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // product ID database
    public static WordsWithFamIAPManager singleton;
    public List<string> GooglePlayShopData = new List<string>();
    public List<string> AppleShopData = new List<string>();
    /// <summary>
    /// Token amounts per product, indexed in parallel with GooglePlayShopData; the entry at index 5
    /// is not read because that product removes ads.
    /// </summary>
    public List<int> CloutPurchaseAmounts = new List<int>();

    // Use this for initialization
    void Start ()
    {
        singleton = this;
        InitializePurchasing();
    }

    public string GetPurchaseIdForPlatfom (int inIdx)
    {
        // Reads GooglePlayShopData by index; an index outside the list throws.
        return GooglePlayShopData[inIdx];
    }

    // https://docs.unity3d.com/Manual/UnityIAP.html
    public void InitializePurchasing()
    {
        // Skips re-registering products once the store callbacks have completed.
        if (IsInitialized())
        {
          return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var id in GooglePlayShopData)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
      return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an ID not registered at initialization, which falls through
            // to the failure log below.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (IsInitialized())
        {
            m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            });
        }
    }

      //  Store Callbacks
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Requests a restore of earlier transactions right after setup; the empty callback ignores
        // whether it succeeded.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool isKnownProduct = false;

        for (int i = 0; i < GooglePlayShopData.Count; i++)
        {
            if (args.purchasedProduct.definition.id == GooglePlayShopData[i])
            {
                isKnownProduct = true;

                // Index 5 turns off ads: the banner is destroyed, the no-ads setting is stored and
                // the shop refreshes. Any other index adds its token amount; for example, a match
                // at index 2 with CloutPurchaseAmounts[2] = 500 adds 500 tokens.
                if (i == 5) {
                    SelmeRel.AdsManager.singleton.DestroyBannerAd();
                    WordWithFamSettings.PLAYERSETTINGS_RemoveAds = true;

                    CloutShopController.singleton.UpdateForNoAds();
                } else {
                    WordWithFamSettings.PLAYERSAVE_CloutTokens += CloutPurchaseAmounts[i];
                }
                // Stops at the first match, so a duplicated ID only rewards its earliest index.
                break;
            }
        }

        if (!isKnownProduct)
        {
            Debug.LogError("--- ERROR: Purchase failed because product ID not recognized. ID was: " + args.purchasedProduct.definition.id);
        }

        // Complete is returned even for unknown IDs, so the store finalizes every transaction,
        // unknown ones included.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
