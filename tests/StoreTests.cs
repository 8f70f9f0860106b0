// Purchases through IAPManager, paid when a test sets the billing stand-in to pay; restore.
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    static readonly string[] Products = { InhouseConstant.IAP_10_DIAMOND, InhouseConstant.IAP_53_DIAMOND, InhouseConstant.IAP_110_DIAMOND,
        InhouseConstant.IAP_NO_ADS, InhouseConstant.IAP_VIP_SERVICE };
    public StoreTests()
    {
        Harness.Init();
    }

    [Fact]
    public void PaidPurchasesCreditTheUserAndRestoreGivesBackTheNonConsumables()
    {
        var user = Harness.FreshUser();
        var session = Host.CreatePrefab("Store session").AddComponent<IAPManager>();   // a store of its own, so the
        session.Init();                                     // run's store keeps owning nothing for later tests
        try
        {
            UnityPurchasing.PaymentsAccepted = true;
            foreach (var id in Products) session.BuyProductID(id);
        }
        finally
        {
            UnityPurchasing.PaymentsAccepted = false;
        }
        Assert.Equal(10 + 53 + 110, user.Diamond);
        Assert.True(Singleton<UserDataManager>.Instance.DidUserBuyNoAd());
        Assert.True(Singleton<UserDataManager>.Instance.DidUserBuyVipService());

        user = Harness.FreshUser();                 // the same buyer on a new device
        session.RestorePurchases();
        Assert.True(user.BoughtNoAd && user.BoughtVipService);
        Assert.Equal(0, user.Diamond);              // consumables are not given again
    }
}
