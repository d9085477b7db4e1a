using System.Collections.Generic;

/// <summary>Ids of the packs the code names, into config/iap.</summary>
public enum IapType
{
    NovicePack = 21,
    CarFiveUnlock = 22,
    MotorNinePriceChange = 23,   // bike 5 at the novice price, shown while the novice pack is unbought
    CarTenUnlock = 24,
    UnlockMotorGetKey = 25,
    RecommendPack = 26,
    SpecialPack = 27,
}

/// <summary>An in-app pack from config/iap: its store product, price in dollars and what it grants.</summary>
public class IapInfo
{
    public int id;
    public string productId;
    public float price;
    public int gold;
    public int diamond;
    public int vehicleId;
    public int unlockKey;
}

/// <summary>The pack table, pack choice, package counting, and purchases through the billing service.</summary>
public class IapManager
{
    static IapManager _instance;
    public static IapManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IapManager();
            }
            return _instance;
        }
    }

    List<IapInfo> _iapInfos = new List<IapInfo>();

    IapManager()
    {
        foreach (string[] row in ConfigTable.Rows("iap"))
        {
            IapInfo info = new IapInfo();
            info.id = ConfigTable.Int(row[0]);
            info.productId = row[1];
            info.price = ConfigTable.Float(row[2]);
            info.gold = ConfigTable.Int(row[3]);
            info.diamond = ConfigTable.Int(row[4]);
            info.vehicleId = ConfigTable.Int(row[5]);
            info.unlockKey = ConfigTable.Int(row[6]);
            _iapInfos.Add(info);
        }
    }

    public IapInfo GetIapInfoFromID(int id)
    {
        return _iapInfos.Find(info => info.id == id);
    }

    /// <summary>The smallest gold-only pack that covers the need, else the largest.</summary>
    public IapInfo GetIapInfoWithNeedGold(int needGold)
    {
        return PickPack(needGold, true);
    }

    /// <summary>The smallest diamond-only pack that covers the need, else the largest.</summary>
    public IapInfo GetIapInfoWithNeedDiamond(int needDiamond)
    {
        return PickPack(needDiamond, false);
    }

    IapInfo PickPack(int need, bool gold)
    {
        IapInfo cover = null;
        IapInfo largest = null;
        foreach (IapInfo info in _iapInfos)
        {
            int amount = gold ? info.gold : info.diamond;
            int other = gold ? info.diamond : info.gold;
            if (amount <= 0 || other > 0 || info.vehicleId > 0 || info.unlockKey > 0)
            {
                continue;
            }
            if (amount >= need && (cover == null || amount < (gold ? cover.gold : cover.diamond)))
            {
                cover = info;
            }
            if (largest == null || amount > (gold ? largest.gold : largest.diamond))
            {
                largest = info;
            }
        }
        return cover != null ? cover : largest;
    }

    /// <summary>The recommended pack while PlayerData.showRecommendPackage is set, else null.</summary>
    public IapInfo GetPromotionIapInfo()
    {
        return PlayerData.instance.showRecommendPackage ? GetIapInfoFromID((int)IapType.RecommendPack) : null;
    }

    /// <summary>Counts a pack window shown by the system or opened/closed by the player, and logs it.</summary>
    public void GAPackage(int id, string action, string source)
    {
        if (action == "Open")
        {
            if (source == "System")
            {
                PlayerData.instance.ADDSystemOpenPackageCountWithID(id);
            }
            else
            {
                PlayerData.instance.ADDPlayerOpenPackageCountWithID(id);
            }
        }
        else if (action == "Close")
        {
            PlayerData.instance.ADDPlayerClosePackageCountWithID(id);
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["PackageID"] = id + "";
        data["Action"] = action;
        data["Source"] = source;
        Umeng.Analytics.Event("Package", data);
    }

    /// <summary>
    /// Buys the pack. Unpaid: the failure is counted and the pending actions are dropped. Paid: the
    /// pack is granted and the action whose flag was set before the purchase goes on.
    /// </summary>
    public void InPurchasing(IapInfo info)
    {
        PlayerData.instance.totalOpenPayKey++;
        Billing.BillingService.Pay(info.productId, info.price, paid =>
        {
            PlayerData data = PlayerData.instance;
            // Bikes 5 and 10 bought in-app from the garage: the garage shows the bike owned.
            bool garageBike = data.garageBuyNovicePackage;
            data.garageBuyNovicePackage = false;
            if (!paid)
            {
                data.ADDPayFailedCountWithIapID(info.id);
                data.totalCancelPayKey++;
                data.hudIsBuyingDiamond = false;
                data.skipBuyingDiamond = false;
                data.garageIapGetKey = false;
                return;
            }
            data.ADDPaySuccessCountWithIapID(info.id);
            data.gold += info.gold;
            data.totalGold += info.gold;
            data.diamond += info.diamond;
            data.totalDiamond += info.diamond;
            data.unlockMotorKey += info.unlockKey;
            if (info.vehicleId > 0)
            {
                data.Buy(VehicleManager.instance.GetVehicleInfo(info.vehicleId));
                data.Save();
            }
            if (info.id == (int)IapType.NovicePack)
            {
                data.noviceIap = false;
            }
            if (garageBike && GaragePanel.instance != null)
            {
                GaragePanel.instance.Refresh(GaragePanel.instance._curId);
            }

            if (data.hudIsBuyingDiamond)
            {
                HUD.instance.BuyDiamond();
            }
            else if (data.skipBuyingDiamond)
            {
                HUD.instance.settlement.SkipLevel();
            }
            else if (data.garageIapGetKey)
            {
                data.garageIapGetKey = false;
                GaragePanel.instance.OnBuy();
            }
        });
    }
}
