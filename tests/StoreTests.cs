// Purchases through IAPManager: declined by the billing stand-in, or paid when a test sets it to pay; restore.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    static readonly string[] Products = { InhouseConstant.IAP_10_DIAMOND, InhouseConstant.IAP_53_DIAMOND, InhouseConstant.IAP_110_DIAMOND,
        InhouseConstant.IAP_NO_ADS, InhouseConstant.IAP_VIP_SERVICE };
    readonly IAPManager iap;

    public StoreTests()
    {
        Harness.Init();
        iap = Singleton<IAPManager>.Instance;
        iap.Init();
    }

    [Fact]
    public void DeclinedPurchasesLeaveThePlayerUnchanged()
    {
        Assert.True(iap.IAPAvailable());
        var user = Harness.FreshUser();
        user.Diamond = 5;
        string before = JsonUtility.ToJson(user);
        var lines = Harness.Frames(0, () => { foreach (var id in Products) iap.BuyProductID(id); });
        Assert.Equal(before, JsonUtility.ToJson(user));
        Assert.All(Products, id => Assert.Contains(lines, l => l.Contains("Purchase failed: " + id)));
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
