// The garage ("StartGarage", GaragePanel) driven through its handlers as a player would.
// Figures from config: vehicles.csv (1 Rookie 200 gold, level 1, life 1, attrs 120/20/20 -> 160/35/35
// over 5 levels; 2 Sprinter 3000 gold, level 2), vehicle_levelup.csv (bike 1 level 1: 100/80/80,
// level 2: 200/160/160, top level 5), player_exp.csv (level 2 at 1000 exp), iap.csv (10 gold_small
// 5000 gold, 24 bike10_unlock, 25 unlock_key +1 key). A new player starts with 1000 gold and no bike.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ClientCore;
using Xunit;

public class GarageTests
{
    static GaragePanel Enter()
    {
        TestGame.Load(Scenes.Garage);
        Host.Step();
        return GaragePanel.instance;
    }

    static int Failed(int iapId) => PlayerPrefs.GetInt(PlayerData.PAYFAIL + iapId);
    static bool Shown(string window) => TSingleton<UIManagerT>.Singleton.GetWindowActive(window);
    static void PressFreeGold(GaragePanel g)
    {
        g.OpenFreeGolds();
        Assert.True(Shown("FreeCoinsWindowPanel"));
        GameObject.Find("FreeCoinsWindowPanel").GetComponent<UICommonWnd>().OnOk();
    }
    static string[] Models() => Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name)
        .Where(n => n.StartsWith("motors/")).ToArray();

    [Fact]
    public void Garage_browse_buy_upgrade_purchase_and_leave()
    {
        PlayerData data = TestGame.Boot();
        string dir = Application.persistentDataPath;
        GaragePanel g = Enter();
        // No bike, so no upgrade is affordable: the special pack is shown and armed for a day.
        Assert.True(Shown("SpecialIapPanel"));
        Assert.True(data.haveSpecialPackage);
        Assert.InRange((data.specialPackageTime.ToUniversalTime() - DateTime.UtcNow).TotalHours, 23, 25);

        Assert.Equal(("Rookie", "200", "+ 1"), (g.txtName.text, g.txtPrice.text, g.txtLife.text));
        Assert.Equal(new[] { 120f, 20f, 20f }, Array.ConvertAll(g.attrBars, b => b.value));

        g.OnBuy();                                   // 1000 - 200
        Assert.False(g.btnBuy.activeInHierarchy);    // owned: the lock panel hides it, no second charge
        Assert.Equal(800, data.gold);
        Assert.Equal(1, data.curUseVehicle);

        g.OnLevelUp(0);                              // speed level 1: 100 gold, 120 + 40 * 1/5 = 128
        Assert.Equal(700, data.gold);
        Assert.Equal(1, (int)data.curVehicle.attrLevel[0]);
        Assert.Equal(128f, data.curVehicle.attr[0]);
        Assert.Equal(128f, g.attrBars[0].value);
        Assert.Equal(200, g.upgradeItems[0].price);  // next level's cost
        Host.Step();

        data.gold = 50;                              // security level 1 costs 80: 30 short
        int requests = Billing.BillingService.requests;
        g.OnLevelUp(1);
        Assert.Equal((50, 0), (data.gold, (int)data.curVehicle.attrLevel[1]));
        Assert.Equal(requests + 1, Billing.BillingService.requests);
        Assert.Equal(1, Failed(10));                 // the 5000-gold pack covers 30

        while (g._curId < 5) g.OnNext();
        Assert.Equal("Falcon", g.txtName.text);
        g.OnBuy();                                   // novice pack unbought: its window
        Assert.True(Shown("NoviceIapPanel"));
        while (g._curId < 10) g.OnNext();
        g.OnBuy();                                   // bike 10: its own pack, unpaid
        Assert.Equal(1, Failed(24));
        Assert.Null(data.GetBoughtVehicle(10));

        g.ChangeGaragePanelType((int)GaragePanelType.Glove);
        Assert.Equal(GloveManager.instance._gloveInfos.Count, GarageInfos.instance.items.Count);
        g.ChangeGaragePanelType((int)GaragePanelType.Bike);
        Assert.Equal(10, GarageInfos.instance.items.Count);
        Assert.True(GarageInfos.instance.items[0].owned);

        PressFreeGold(g);                            // no video loaded: the notice window
        Assert.True(Shown("CommonWindowPanel"));
        Assert.Equal(50, data.gold);

        g.BackToMain();                              // bike 10 was previewed; bike 1 is in use
        Host.Step();
        Assert.Equal(new[] { "motors/motor_1(Clone)" }, Models());
        g.BackToEntryScene();
        Host.Step();
        Assert.Equal(Scenes.Entry, SceneManager.GetActiveScene().name);
        Assert.False(AdManager.instance.curAd.bannerVisible);

        TestGame.Fresh(dir);                         // a restart on the same folder
        Assert.NotNull(PlayerData.instance.GetBoughtVehicle(1));
        Assert.Equal(50, PlayerData.instance.gold);
    }

    [Fact]
    public void The_Entry_garage_button_opens_on_the_model_of_the_bike_in_use()
    {
        PlayerData data = TestGame.Boot();
        foreach (int bike in new[] { 1, 2 })         // a new player on bike 1, then an owner riding bike 2
        {
            if (bike == 2) { data.Buy(VehicleManager.instance.GetVehicleInfo(2)); data.curUseVehicle = 2; }
            UnityEngine.Object.FindObjectOfType<Bootstrap>().OnGarage();
            Host.Step();
            Assert.Equal(bike, GaragePanel.instance._curId);
            Assert.Equal(new[] { $"motors/motor_{bike}(Clone)" }, Models());
            GaragePanel.instance.BackToMain();
            Assert.Equal(new[] { $"motors/motor_{bike}(Clone)" }, Models());
            GaragePanel.instance.BackToEntryScene();
            Host.Step();
        }
    }

    [Theory] // bike 5 through the novice pack window, bike 10 through its own pack
    [InlineData(5)]
    [InlineData(10)]
    public void A_bike_bought_in_app_shows_as_owned(int bike)
    {
        PlayerData data = TestGame.Boot();
        GaragePanel g = Enter();
        while (g._curId < bike) g.OnNext();
        Billing.BillingService.SetTestPayment(true);
        g.OnBuy();
        if (bike == 5) GameObject.Find("NoviceIapPanel").GetComponent<UIIapPackWnd>().OnBuy();
        Assert.NotNull(data.GetBoughtVehicle(bike));
        Assert.False(g.btnBuy.activeInHierarchy);
        Assert.False(data.garageBuyNovicePackage);
    }

    [Fact]
    public void New_player_guide_buys_bike_1_upgrades_once_and_ends()
    {
        PlayerData data = TestGame.Boot();
        data.newBieBuyMotor = true;                  // as the tutorial's end sets it
        GaragePanel g = Enter();
        Assert.True(g.guideBuyMotor.activeSelf);
        Assert.False(Shown("SpecialIapPanel"));
        g.OnGuideBuy();                              // 1000 - 200
        Assert.Equal(800, data.gold);
        Assert.True(g.guideChangeGarageType.activeSelf);
        g.GuideChangeGaragePanelType();              // 800 < 1000: 80% of 800
        Assert.Equal("640", g.txtGuidePrice.text);
        Assert.True(g.levelUpPanel.activeSelf);
        g.OnLevelUp(0);
        Assert.Equal(160, data.gold);
        Assert.Equal(1, (int)data.curVehicle.attrLevel[0]);
        Assert.False(data.newBieBuyMotor);
        Assert.False(g.ignoreEventBg.activeSelf);
    }

    [Fact]
    public void Free_gold_video_pays_by_the_free_coin_rules()
    {
        PlayerData data = TestGame.Boot();           // the first boot makes the first claim due
        GaragePanel g = Enter();
        AdManager.instance.curAd.LoadVideo();
        PressFreeGold(g);                            // 1000 + 200
        Assert.Equal((1200, 1), (data.gold, data.totalFreeCoin));
        AdManager.instance.curAd.LoadVideo();
        PressFreeGold(g);                            // the next claim waits 30 minutes
        Assert.Equal(1200, data.gold);
    }

    [Fact]
    public void Bike_above_the_players_level_needs_a_key()
    {
        PlayerData data = TestGame.Boot();           // level 1; bike 2 needs level 2, costs 3000
        data.gold = 5000;
        GaragePanel g = Enter();
        g.OnNext();
        Assert.True(g.txtNeedLevel.gameObject.activeSelf);
        g.OnBuy();                                   // no key: the key purchase starts, unpaid
        Assert.Equal(1, Failed(25));
        Assert.Equal((5000, 0), (data.gold, data.unlockMotorKey));
        Assert.Null(data.GetBoughtVehicle(2));

        Billing.BillingService.SetTestPayment(true);
        g.OnBuy();                                   // key paid, then the bike bought with it
        Assert.NotNull(data.GetBoughtVehicle(2));
        Assert.Equal((2000, 0), (data.gold, data.unlockMotorKey));

        Billing.BillingService.SetTestPayment(false);
        data.unlockMotorKey = 1;
        g.OnNext();                                  // bike 3: 8000, 6000 short: gold pack, key kept
        g.OnBuy();
        Assert.Equal(1, Failed(11));                 // 30000-gold pack is the smallest covering 6000
        Assert.Equal((2000, 1), (data.gold, data.unlockMotorKey));
        Assert.Null(data.GetBoughtVehicle(3));
    }

    [Theory]
    [InlineData(5000, "1000", 4000)]                 // full guide price, not the table's 100
    [InlineData(600, "480", 120)]                    // 80% of a smaller purse
    public void Guided_upgrade_price(int gold, string shown, int left)
    {
        PlayerData data = TestGame.Boot();
        data.Buy(VehicleManager.instance.GetVehicleInfo(1));
        data.gold = gold;
        data.guideToUpAttribute = true;              // as the settlement sets it
        GaragePanel g = Enter();
        Assert.Equal(shown, g.txtGuidePrice.text);
        g.OnLevelUp(0);
        Assert.Equal(left, data.gold);
        Assert.Equal(1, (int)data.curVehicle.attrLevel[0]);
        Assert.False(data.guideToUpAttribute);
    }

    [Fact]
    public void Top_level_charges_nothing()
    {
        PlayerData data = TestGame.Boot();
        data.Buy(VehicleManager.instance.GetVehicleInfo(1)).attrLevel[0] = 5;   // bike 1 tops at 5
        GaragePanel g = Enter();
        Assert.Equal("MAX", g.upgradeItems[0].txtPrice.text);
        int requests = Billing.BillingService.requests;
        g.OnLevelUp(0);
        Assert.Equal((1000, 5), (data.gold, (int)data.curVehicle.attrLevel[0]));
        Assert.Equal(requests, Billing.BillingService.requests);
    }

    [Fact]
    public void Ends_of_the_list_disable_their_arrow()
    {
        TestGame.Boot();
        GaragePanel g = Enter();
        ScrollRect scroll = GameObject.Find("bike_Scroll").GetComponent<ScrollRect>();
        Assert.Equal((1, false, true), (g._curId, g.btnPrev.interactable, g.btnNext.interactable));
        while (g._curId < 10) g.OnNext();
        Assert.Equal((true, false), (g.btnPrev.interactable, g.btnNext.interactable));
        Host.Run(3f);                                // the last three ids sit at the right end
        Assert.InRange(scroll.horizontalNormalizedPosition, 0.99f, 1f);
        while (g._curId > 1) g.OnPrev();
        Assert.Equal((false, true), (g.btnPrev.interactable, g.btnNext.interactable));
        Host.Run(3f);
        Assert.InRange(scroll.horizontalNormalizedPosition, 0f, 0.01f);
    }
}
