// The settlement and what follows a run. Figures from config: gold_settlement 100/km,
// 10/overtake, 5/s high speed, 8/s opposite lane; levels (group: type, time, prize, prizeFirst,
// cashFirst, luckyTask, skipCash) 2: Normal Day 140 260 1 340 5, 6: Normal Night, 11: Normal Dusk
// 320 530 2, 112: Endless Dusk, 113: Endless Night, 114: TimeTrial Day, 115: TimeTrial Night, 116: Gold;
// player_exp level 2 at 1000 exp pays 1000 gold 3 diamonds; vehicles 2 Sprinter (level 2, 3000).
using ClientCore;
using UnityEngine;
using Xunit;

public class SettlementTests
{
    static PlayerData D => PlayerData.instance;
    static UIManagerT UI => TSingleton<UIManagerT>.Singleton;

    // Races `group` on an empty road and ends the run as LevelManager.Finish does.
    static UISettlement Ride(int group)
    {
        TestGame.Race(group);
        TestGame.ClearRoad();
        GameStateManager.state = GameState.Finished;
        return HUD.instance.settlement;
    }

    // Loads the requested scene and waits for the count-down to end.
    static bool Plays(int group)
    {
        Host.Step();
        return Host.RunUntil(() => GameStateManager.state == GameState.Running, 10f) && LevelManager.instance.curLevel.group == group;
    }

    [Fact]
    public void Won_mission_level_pays_once_and_moves_on()
    {
        UISettlement s = Ride(2);
        s.Show(true, 140, 1.6f, 30, 5, 4, 3, 100);
        Host.Run(6f);
        // 160 + 50 + 20 + 24 + prize 140 + first clear 260 = 654; cashFirst 1
        Assert.Equal((1654, 1), (D.gold, D.diamond));
        Assert.Equal((3, 40), (D.curLevel, D.playerExp)); // exp 40% of 100
        Assert.True(s.nextWin.gameObject.activeSelf);
    }

    [Fact]
    public void Failed_mission_level_pays_stats_and_offers_skip_and_novice_pack()
    {
        UISettlement s = Ride(2);
        s.Show(false, 0, 0.8f, 30, 5, 4, 3, 100);
        Host.Run(6f);
        Assert.Equal((1174, 0, 2), (D.gold, D.diamond, D.curLevel)); // 80 + 50 + 20 + 24
        Assert.Equal((2, 1), (D.curFailedLevelGroup, D.totalLevelFailedCount));
        Assert.Equal(" × 5", s.txtSkipcash.text);
        Assert.True(UI.GetWindowActive("NoviceIapPanel") && D.firstOnLevelFailed);
    }

    [Fact]
    public void Endless_record_at_night_pays_doubled_stats_plus_20_percent()
    {
        UISettlement s = Ride(113);
        s.Show(false, 235, 2.35f, 60, 10, 6, 5, 100);
        Host.Run(8f);
        // (235 + 100 + 30 + 40) * 2 = 810, * 1.2 = 972
        Assert.Equal((1972, 2.35f), (D.gold, D.bestDistance));
        Assert.True(s.newRecord.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(6, 405)]  // mission at night: no doubling, no bonus
    [InlineData(116, 405)] // Gold: no doubling
    [InlineData(114, 810)] // TimeTrial by day: doubled
    [InlineData(112, 891)] // Endless at dusk: 810 + 10%
    [InlineData(115, 972)] // TimeTrial at night: 810 + 20%
    public void Stat_gold_by_level_type_and_time_of_day(int group, int paid)
    {
        Ride(group).Show(false, 0, 2.35f, 60, 10, 6, 5, 0);
        Assert.Equal(1000 + paid, D.gold);
    }

    [Theory] // what the lucky ×3 or a bought double coin adds 2 s later is paid too
    [InlineData(false, false, 140, 0, 3, 140)] // a replay behind the furthest level: prize only, progress stays
    [InlineData(false, true, 140, 0, 3, 280)]  // the same with double coin bought
    [InlineData(true, false, 480, 1, 2, 1440)] // lucky task on the furthest: prize + luckyTask 340, diamonds kept
    public void First_clear_prize_only_on_the_furthest_level(bool lucky, bool doubleCoin, int gold, int diamonds, int curLevel, int paid)
    {
        UISettlement s = Ride(2);
        if (lucky) { D.onLuckyTask = true; D.luckyLevelId = 2; D.luckyMultiple = 3; }
        else { D.UnlockLevel(3); D.curLevel = 3; }
        D.haveBuyDoubleCoin = doubleCoin;
        s.Show(true, 140, 0, 30);
        Assert.Equal((1000 + gold, diamonds, curLevel), (D.gold, D.diamond, D.curLevel));
        Host.Run(3f);
        Assert.False(D.onLuckyTask); // the lucky task clears itself
        Assert.Equal(1000 + paid, D.gold);
    }

    [Fact]
    public void A_ridden_mode_level_keeps_the_first_clear_prize_of_the_next_mission_level()
    {
        Ride(111);
        D.curLevel = 2;
        LevelManager.instance.ResetLevel();
        Assert.True(Plays(2));
        HUD.instance.settlement.Show(true, 140, 0, 30);
        Assert.Equal((1400, 1, 2), (D.gold, D.diamond, D.GetLastUnlockLevel())); // 140 + first clear 260
    }

    [Fact]
    public void Progress_moves_to_60_from_group_59()
    {
        Ride(59).Show(true, 1280, 7.3f, 100);
        Assert.Equal(60, D.curLevel);
    }

    [Fact]
    public void Fails_are_counted_per_group_and_bring_the_upgrade_guide()
    {
        Ride(2).Show(false, 0, 0.5f, 30);
        Host.Run(4f); // the novice pack takes the first fail
        HUD.instance.settlement.Reset();
        Assert.True(Plays(2));
        UISettlement s = HUD.instance.settlement;
        s.Show(false, 0, 0.5f, 30);
        Host.Run(4f);
        Assert.Equal((2, 2), (D.curFailedLevelGroup, D.totalLevelFailedCount));
        Assert.True(s.guideUpObj.activeSelf);
        D.curLevel = 3;
        LevelManager.instance.ResetLevel();
        Assert.True(Plays(3));
        HUD.instance.settlement.Show(false, 0, 0.5f, 30);
        Assert.Equal((3, 1), (D.curFailedLevelGroup, D.totalLevelFailedCount));
    }

    static UISettlement WinGroup11(int streak, bool video)
    {
        UISettlement s = Ride(11);
        D.canRate = false;
        D.continuousPassLevelCount = streak;
        if (video) AdManager.instance.curAd.LoadVideo();
        s.Show(true, 320, 0, 30);
        return s;
    }

    [Theory]
    [InlineData(false, 1850)] // declining pays 320 + 530
    [InlineData(true, 2700)]  // a watched video pays it doubled
    public void Third_clear_in_a_row_beyond_group_10_offers_double_reward_paid_once(bool watch, int gold)
    {
        WinGroup11(2, true);
        Assert.Equal(1000, D.gold);
        Host.Run(4f);
        Assert.True(UI.GetWindowActive("DoubleAwardWindowPanel"));
        UICommonWnd wnd = UI.ShowWindow("DoubleAwardWindowPanel").GetComponent<UICommonWnd>();
        if (watch) { wnd.OnVideo(); wnd.OnVideo(); } else { wnd.OnDecline(); wnd.OnDecline(); }
        Host.Run(1f);
        Assert.Equal((gold, 2, 3), (D.gold, D.diamond, D.continuousPassLevelCount));
    }

    [Theory]
    [InlineData(true, 1, true, 2)]   // second clear in a row
    [InlineData(true, 2, false, 3)]  // no level video loaded
    [InlineData(false, 2, true, 0)]  // a fail breaks the streak
    public void No_double_reward_offer_pays_at_once(bool win, int streak, bool video, int streakAfter)
    {
        if (win) WinGroup11(streak, video);
        else { Ride(11); D.continuousPassLevelCount = streak; HUD.instance.settlement.Show(false, 0, 0, 30); }
        Host.Run(4f);
        Assert.Equal((win ? 1850 : 1000, streakAfter), (D.gold, D.continuousPassLevelCount));
        Assert.False(UI.GetWindowActive("DoubleAwardWindowPanel"));
    }

    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 2)]
    public void Next_level_or_retry_plays_the_group(bool win, int group)
    {
        UISettlement s = Ride(2);
        HUD hud = HUD.instance;
        s.Show(win, win ? 140 : 0, 0, 30);
        if (win) s.GoToNextLevel(); else s.Reset();
        Assert.True(Plays(group));
        Assert.True(hud == null && HUD.instance != null && UI.GetWindowActive("LevelCanvas"));
    }

    [Theory]
    [InlineData(10, false, 5, 3)] // pays skipCash 5
    [InlineData(0, false, 0, 2)]  // short, purchase unpaid: nothing changes
    [InlineData(0, true, 15, 3)]  // short, 20-diamond pack paid, then the skip
    public void Skip_level(int diamonds, bool pays, int diamondsAfter, int group)
    {
        UISettlement s = Ride(2);
        s.Show(false, 0, 0, 30);
        D.diamond = diamonds;
        Billing.BillingService.SetTestPayment(pays);
        int requests = Billing.BillingService.requests;
        s.SkipLevel();
        Host.Run(5f);
        Assert.Equal((group, group == 3), (LevelManager.instance.curLevel.group, GameStateManager.state == GameState.Running));
        Assert.Equal((diamondsAfter, group, group == 3), (D.diamond, D.curLevel, D.IsUnlock(3)));
        Assert.Equal(requests + (diamonds < 5 ? 1 : 0), Billing.BillingService.requests);
    }

    [Fact]
    public void Open_garage_loads_it_with_enterGarage_set()
    {
        Ride(2).OpenGarage();
        Host.Step();
        Assert.True(D.enterGarage && GaragePanel.instance != null);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void Level_up_pays_after_3s_and_hiding_it_shows_an_unowned_bike(bool owned, bool shown)
    {
        UISettlement s = Ride(2);
        if (owned) D.Buy(VehicleManager.instance.GetVehicleInfo(2));
        s.Show(false, 0, 0, 30, 0, 0, 0, 2500); // exp 1000: level 2
        Host.Run(2.9f);
        Assert.Equal(1000, D.gold);
        Host.Run(0.2f);
        Assert.Equal((2000, 3), (D.gold, D.diamond));
        s.HideLevelUPPanel();
        Assert.Equal(shown, UI.GetWindowActive("ShowBike"));
        if (shown) Assert.Equal(2, UI.ShowWindow("ShowBike").GetComponent<UIShowBikeWnd>().carId);
    }

    [Fact]
    public void The_new_bike_window_opens_the_garage_on_that_bike()
    {
        UISettlement s = Ride(2);
        s.Show(false, 0, 0, 30, 0, 0, 0, 2500); // exp 1000: level 2 unlocks bike 2
        Host.Run(3.1f);
        s.HideLevelUPPanel();
        UI.ShowWindow("ShowBike").GetComponent<UIShowBikeWnd>().OnButton();
        Host.Step();
        Assert.Equal((2, false, true), (GaragePanel.instance._curId, D.buyBike, D.enterGarage));
    }

    [Theory]
    [InlineData(TryFreeBkeState.Show)]
    [InlineData(TryFreeBkeState.Buy)]
    public void Free_bike_window_rides_free_or_buys(TryFreeBkeState state)
    {
        UISettlement s = Ride(11);
        D.gold = 5000;
        if (state == TryFreeBkeState.Show)
        {
            // third fail on group 11 with a video: 30% chance, seed 1 draws 24
            D.firstOnLevelFailed = true; D.curFailedLevelGroup = 11; D.totalLevelFailedCount = 2;
            AdManager.instance.curAd.LoadVideo();
            Random.InitState(1);
            s.Show(false, 0, 0, 30);
        }
        else { D.UseFreeBike = true; s.Show(true, 320, 0, 30); }
        Host.Run(3.1f);
        Assert.True(UI.GetWindowActive("TryBikeFreeWindowPanel"));
        UITryBikeFreeWnd wnd = UI.ShowWindow("TryBikeFreeWindowPanel").GetComponent<UITryBikeFreeWnd>();
        Assert.Equal((state, 2), (wnd.state, wnd.carId));
        int gold = D.gold;
        wnd.OnButton();
        if (state == TryFreeBkeState.Show) Assert.True(D.UseFreeBike && Plays(11));
        else Assert.Equal((gold - 3000, true), (D.gold, D.GetBoughtVehicle(2) != null));
    }
}
