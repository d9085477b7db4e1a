// Purchases through the billing stand-in from the garage, the revive panel and the skip;
// the free-gold video. Times are kept as float file-time ticks (rounded to about 15 minutes), so
// tests move them by hours.
using System;
using ClientCore;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
    // iap.csv: 13 diamond_small = 20 diamonds, 25 unlock_key = 1 key. vehicles.csv: bike 2 costs 3000
    // gold at player level 2, so a level-1 player with the gold buys a key first. levels.csv: group 1
    // skips for 5 diamonds. The first diamond revive costs 2 * 0 + 1 = 1.
    static Action Open(string place, out int pack)
    {
        // The garage path leaves the player owning only bike 1 with 5000 gold; OnNext is pressed
        // before OnBuy is handed back, and the paid row expects bike 2 to be bought, so the press
        // asks for key pack 25.
        if (place == "garage")
        {
            PlayerData data = TestGame.Boot();
            data.newBie = false;
            data.Buy(VehicleManager.instance.GetVehicleInfo(1));
            data.gold = 5000;
            TestGame.Load(Scenes.Garage);
            Host.Run(0.5f);
            GaragePanel.instance.OnNext();
            pack = 25;
            return GaragePanel.instance.OnBuy;
        }
        // One second left on the clock makes the run time out, so the revive panel opens well
        // inside the 10 s wait; the revive and skip paths both buy diamond pack 13.
        TestGame.Race(1);
        LevelManager.instance.time = 1f;
        Assert.True(Host.RunUntil(() => HUD.instance.gameOverPanel.gameObject.activeSelf, 10f));
        pack = 13;
        if (place == "revive")
            return HUD.instance.OnPlayDiamond;
        // With no revive taken, the panel gives way to the settlement, and SkipLevel is only
        // handed back once its skip panel has slid in.
        Assert.True(Host.RunUntil(() => HUD.instance.settlement.skipPanel.isIn, 20f));
        return HUD.instance.settlement.SkipLevel;
    }

    /// <summary>
    /// Each flag marks a purchase still waiting for its result; both outcomes must leave all three
    /// false.
    /// </summary>
    static bool Pending(PlayerData d) => d.hudIsBuyingDiamond || d.skipBuyingDiamond || d.garageIapGetKey;

    [Theory]
    [InlineData("garage")]
    [InlineData("revive")]
    [InlineData("skip")]
    public void An_unpaid_purchase_changes_no_balance_and_counts_the_failure(string place)
    {
        // No SetTestPayment(true) call is made here, so the purchase the press starts is not paid.
        Action press = Open(place, out int pack);
        PlayerData d = PlayerData.instance;
        int gold = d.gold, cancels = d.totalCancelPayKey;

        press();

        // A booted player starts with no diamonds and no keys, so every field must stay as read
        // before the press.
        Assert.Equal((gold, 0, 0), (d.gold, d.diamond, d.unlockMotorKey));
        Assert.Equal(cancels + 1, d.totalCancelPayKey);
        // Failures are counted per pack under PAYFAIL joined to the pack id, so the key differs
        // for 25 and 13.
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerData.PAYFAIL + pack));
        Assert.False(PlayerPrefs.HasKey(PlayerData.PAYSUCCESS + pack));
        Assert.False(Pending(d));
        // Nothing after the purchase may run: no bike 2, no revive and no skipped level.
        Assert.Null(d.GetBoughtVehicle(2));
        Assert.Equal(0, d.reviveCount);
        Assert.Equal(1, d.GetLastUnlockLevel());
    }

    [Theory]
    [InlineData("garage", -3000, 0, true, 0, 1)]   // key +1, bike bought with it: key 0
    [InlineData("revive", 0, 19, false, 1, 1)]     // 20 - 1
    [InlineData("skip", 0, 15, false, 0, 2)]       // 20 - 5, level 2 unlocked
    public void A_paid_purchase_grants_the_pack_once_and_resumes_the_action(string place, int goldChange, int diamonds, bool bike2, int revives, int lastLevel)
    {
        Action press = Open(place, out int pack);
        PlayerData d = PlayerData.instance;
        // The request count is read before the press, so exactly one new billing request is
        // expected.
        int gold = d.gold, cancels = d.totalCancelPayKey, requests = Billing.BillingService.requests;
        Billing.BillingService.SetTestPayment(true);

        press();

        Assert.Equal(requests + 1, Billing.BillingService.requests);
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerData.PAYSUCCESS + pack));
        Assert.Equal(cancels, d.totalCancelPayKey);
        // The unlock key count ends at 0 in every row, because the garage spends the key it bought
        // on bike 2 at once.
        Assert.Equal((gold + goldChange, diamonds, 0), (d.gold, d.diamond, d.unlockMotorKey));
        Assert.Equal(bike2, d.GetBoughtVehicle(2) != null);
        Assert.Equal(revives, d.reviveCount);
        Assert.Equal(lastLevel, d.GetLastUnlockLevel());
        Assert.False(Pending(d));
        if (place == "revive")
        {
            // Two seconds let the revive finish, after which the panel must be hidden and the run
            // going again.
            Host.Run(2f);
            Assert.False(HUD.instance.gameOverPanel.gameObject.activeSelf);
            Assert.Equal(GameState.Running, GameStateManager.state);
        }
    }

    [Theory]
    [InlineData(true, 5000, 10)]    // the smallest gold pack, exactly
    [InlineData(true, 5001, 11)]    // 30000, not the mixed recommend pack 26 (20000 gold + 50 diamonds)
    [InlineData(true, 80001, 12)]   // no pack covers it: the largest
    [InlineData(false, 21, 14)]     // 120 diamonds; the novice pack's 20 come with gold and a bike
    public void The_pack_chosen_is_the_smallest_single_currency_pack_covering_the_need(bool gold, int need, int id)
    {
        TestGame.Fresh();
        // Gold and diamond needs use separate lookups, and a need above every pack still gets one,
        // so info is read without a null check in all rows.
        IapInfo info = gold ? IapManager.instance.GetIapInfoWithNeedGold(need) : IapManager.instance.GetIapInfoWithNeedDiamond(need);
        Assert.Equal(id, info.id);
    }

    [Theory] // iap.csv 21 novice 1.99 (5000 gold, 20 diamonds, bike 5), 26 recommend, 27 special
    [InlineData("NoviceIapPanel", 21, "$ 1.99", 5000, 20)]
    [InlineData("RecommenIapPanel", 26, "$ 2.99", 20000, 50)]
    [InlineData("SpecialIapPanel", 27, "$ 1.99", 30000, 0)]
    public void A_pack_window_shows_its_price_counts_a_close_and_buys_its_pack(string window, int pack, string price, int gold, int diamonds)
    {
        PlayerData d = TestGame.Boot();
        UIIapPackWnd wnd = UIManagerT.Singleton.ShowWindow(window).GetComponent<UIIapPackWnd>();
        // One frame runs after the window is shown before its price text is read.
        Host.Step();
        Assert.Equal(price, wnd.txtPrice.text);
        // A close is counted under PLAYERCLOSEPACKAGE plus the pack id, and the window stays
        // usable, since OnBuy is pressed on it afterwards.
        wnd.OnClose();
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerData.PLAYERCLOSEPACKAGE + pack));
        int gold0 = d.gold;
        wnd.OnBuy();                                 // unpaid
        Assert.Equal((gold0, 0, 1), (d.gold, d.diamond, PlayerPrefs.GetInt(PlayerData.PAYFAIL + pack)));
        Billing.BillingService.SetTestPayment(true);
        wnd.OnBuy();
        // noviceIap must read false after buying novice pack 21 and true after either of the other
        // two; a paid buy also hides the window.
        Assert.Equal((gold0 + gold, diamonds, pack != 21), (d.gold, d.diamond, d.noviceIap));
        Assert.False(wnd.gameObject.activeSelf);
    }

    static PlayerData Garage()
    {
        // The same set-up as the garage path of Open, but without the extra gold.
        PlayerData data = TestGame.Boot();
        data.newBie = false;
        data.Buy(VehicleManager.instance.GetVehicleInfo(1));
        TestGame.Load(Scenes.Garage);
        Host.Run(0.5f);
        return data;
    }

    /// <summary>Watches the free-gold video from the garage (a video loaded) and returns the gold paid.</summary>
    static int Claim()
    {
        PlayerData data = PlayerData.instance;
        int gold = data.gold;
        // A video is loaded first so the free-gold window has one to play; without it the claim
        // cannot pay.
        AdManager.instance.curAd.LoadVideo();
        GaragePanel.instance.OpenFreeGolds();
        UIManagerT.Singleton.ShowWindow("FreeCoinsWindowPanel").GetComponent<UICommonWnd>().OnOk();
        // The difference is 0 whenever the claim is refused.
        return data.gold - gold;
    }

    /// <summary>
    /// The key holds file-time ticks as a float; at about 1.3e17 ticks, between 2^56 and 2^57,
    /// float steps are 2^33 ticks, about 859 s, which is why the tests move times by whole hours.
    /// </summary>
    static void SetHoursAgo(string key, double hours) => PlayerPrefs.SetFloat(key, DateTime.UtcNow.AddHours(-hours).ToFileTimeUtc());

    [Fact]
    public void The_free_gold_video_pays_200_once_after_the_first_boot_and_then_waits()
    {
        PlayerData data = Garage();

        // totalFreeCoin reads 1 after the first claim, and an immediate second claim pays nothing.
        Assert.Equal(200, Claim());
        Assert.Equal(1, data.totalFreeCoin);
        Assert.Equal(0, Claim());
    }

    [Fact]
    public void Free_gold_pays_five_claims_half_an_hour_apart_then_waits_a_day()
    {
        PlayerData data = Garage();
        // Setting the day's start 25 hours back opens a fresh day of claims.
        SetHoursAgo(PlayerData.FREE_COIN_TIME_KEY, 25);
        for (int i = 1; i <= 5; i++)
        {
            // Each pass pushes the interval mark an hour back so the next claim is open.
            SetHoursAgo(PlayerData.FREE_COIN_INTERVAL_TIME_KEY, 1);
            Assert.Equal(200, Claim());
            // The next claim must open about half an hour ahead; the 0.25 to 0.75 hour range
            // allows for the float rounding of the stored time.
            Assert.InRange((data.freeCoinIntervalTime.ToUniversalTime() - DateTime.UtcNow).TotalHours, 0.25, 0.75);
            Assert.Equal(0, Claim());
        }
        // After five claims the count is 0, and an open interval alone pays nothing until the
        // day's start is more than 24 hours back (23 hours still pays 0, 25 pays 200).
        Assert.Equal(0, data.totalFreeCoin);
        SetHoursAgo(PlayerData.FREE_COIN_INTERVAL_TIME_KEY, 1);
        Assert.Equal(0, Claim());
        SetHoursAgo(PlayerData.FREE_COIN_TIME_KEY, 23);
        Assert.Equal(0, Claim());
        SetHoursAgo(PlayerData.FREE_COIN_TIME_KEY, 25);
        Assert.Equal(200, Claim());
    }

    [Theory]
    [InlineData("Asia/Shanghai")]      // east of UTC: the half-hour wait must still hold
    [InlineData("America/New_York")]   // west of UTC: the first day's claim must be open
    public void Free_gold_rules_hold_on_a_phone_set_to_local_time(string zone)
    {
        string tz = Environment.GetEnvironmentVariable("TZ");
        // On Unix the TZ variable sets the local zone; ClearCachedData makes TimeZoneInfo.Local
        // read it again.
        Environment.SetEnvironmentVariable("TZ", zone);
        TimeZoneInfo.ClearCachedData();
        try
        {
            // A zero offset would mean the zone did not take effect and the test would only repeat
            // the UTC case.
            Assert.NotEqual(TimeSpan.Zero, TimeZoneInfo.Local.BaseUtcOffset);
            Garage();
            Assert.Equal(200, Claim());
            Assert.Equal(0, Claim());
        }
        finally
        {
            // The old zone is put back even when an assert fails, so later tests see the same
            // local time.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }
}
