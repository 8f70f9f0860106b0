/*
 * Sets up Unity IAP with two non-consumable and three consumable products, keeps the controller
 * and extension provider the store hands back, and starts purchases and restores through them.
 * Init has to run first; until OnInitialized has stored both objects, BuyProductID and
 * RestorePurchases only log and return. For each completed purchase the store calls
 * ProcessPurchase, which credits the user through UserDataManager and answers Complete at once.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store listener over Unity IAP. A completed purchase is credited here: diamonds, no-ads or the
/// VIP service.
/// </summary>
public class IAPManager : Singleton<IAPManager>, IStoreListener
{
    private IStoreController StoreController;
    private IExtensionProvider StoreExtensionProvider;
    private bool inited = false;

    public void Init()
    {
        // Init can run only once per instance. The flag is set before the store answers, so
        // calling Init again does not retry after OnInitializeFailed.
        if (inited)
            return;
        inited = true;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(InhouseConstant.IAP_NO_ADS, ProductType.NonConsumable);
        builder.AddProduct(InhouseConstant.IAP_VIP_SERVICE, ProductType.NonConsumable);
        builder.AddProduct(InhouseConstant.IAP_10_DIAMOND, ProductType.Consumable);
        builder.AddProduct(InhouseConstant.IAP_53_DIAMOND, ProductType.Consumable);
        builder.AddProduct(InhouseConstant.IAP_110_DIAMOND, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// True once the store has answered the initialisation.
    /// </summary>
    public bool IAPAvailable()
    {
        // Only OnInitialized sets these two, and it sets both together. After a failed
        // initialisation they stay null, so this stays false.
        return StoreController != null && StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (!IAPAvailable())
        {
            Debug.Log("Something wrong, IAP is not initialized");
            return;
        }

        // An id that was not added in Init gives no product here. A product the store marks as
        // unavailable is only logged, with no purchase started.
        Product product = StoreController.products.WithID(productId);
        if (product != null && product.availableToPurchase)
            StoreController.InitiatePurchase(product);
        else
            Debug.Log("Something wrong, product not found: " + productId);
    }

    public void RestorePurchases()
    {
        if (!IAPAvailable())
        {
            Debug.Log("Something wrong, IAP is not initialized");
            return;
        }

        // Restored purchases are credited through ProcessPurchase. This callback only reports
        // whether the restore ran.
        StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) =>
        {
            Debug.Log("Restore purchases finished: " + result);
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        StoreController = controller;
        StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Something wrong, IAP initialize failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;

        // The amounts are written here, apart from the product ids. For example, IAP_53_DIAMOND
        // adds exactly 53 diamonds, and UserDataManager saves them before returning.
        if (id == InhouseConstant.IAP_10_DIAMOND)
            Singleton<UserDataManager>.Instance.UserChangeDiamond(10);
        else if (id == InhouseConstant.IAP_53_DIAMOND)
            Singleton<UserDataManager>.Instance.UserChangeDiamond(53);
        else if (id == InhouseConstant.IAP_110_DIAMOND)
            Singleton<UserDataManager>.Instance.UserChangeDiamond(110);
        else if (id == InhouseConstant.IAP_NO_ADS)
            Singleton<UserDataManager>.Instance.UserBuyNoAd();
        else if (id == InhouseConstant.IAP_VIP_SERVICE)
            Singleton<UserDataManager>.Instance.UserBuyVipService();
        else
            Debug.Log("Something wrong, unknown product: " + id);

        // Complete is returned for every id, unknown ones included, so the store treats each
        // delivered purchase as finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + product.definition.id + ", " + failureReason);
    }
}
