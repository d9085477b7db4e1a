// The level run, crash and revive, pause and leave.
// levels.csv: group 2 Normal 1600 m, 61 s, passTime 10, 3 stages; group 111 Endless.
// vehicles.csv lives: bike 1 = 1, bike 4 = 2, bike 8 = 3. texts.csv: 22 "Time's up", 50 "Crashed".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
    static HUD Hud => HUD.instance;
    static LevelManager LM => LevelManager.instance;
    static PlayerData Data => PlayerData.instance;
    static AlneNorAd Ad => AdManager.instance.curAd;
    static bool Running => GameStateManager.state == GameState.Running;
    static bool Panel => Hud.gameOverPanel.gameObject.activeSelf;
    static bool Paused => Hud.pausePanel.gameObject.activeSelf;
    // Seconds added to the clock: time left + time ridden - the level's time.
    static float Gain => LM.time + LM.totalTime - LM.curLevel.time;

    static BikeControlEx Ride(int group)
    {
        var bike = TestGame.Race(group);
        // A fixed seed makes the random crash pictures and camera shake repeat from run to run.
        UnityEngine.Random.InitState(5); // crash pictures, camera shake
        TestGame.ClearRoad();
        bike.gasPressed = true;
        // One second of throttle has the bike moving before a test acts.
        Host.Run(1f);
        return bike;
    }

    // A standing car dz ahead: in the right lane (passed), or on the opposite lane in the bike's path (a crash).
    static void Car(float dz, bool crash = false)
    {
        var bike = BikeControlEx.instance;
        var car = new GameObject("Car");
        // No curSpeed is set, so the car stands; a crash car takes the bike's own x so the bike
        // rides straight into it.
        car.transform.position = new Vector3(crash ? bike.posX : Scenes.RightLaneX, 0f, bike.posZ + dz);
        car.AddComponent<VehicleObject>().isOnOppositeLane = crash;
        car.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.5f, 4.5f);
    }

    /// <summary>
    /// A hundredth of a second left and a tenth of a second of frames run the clock out.
    /// </summary>
    static void TimeOut() { LM.time = 0.01f; Host.Run(0.1f); }

    static void AssertPanel(string lives, string price)
    {
        Assert.True(Panel);
        Assert.Equal((lives, price), (Hud.txtGameOverLife.text, Hud.txtDiamond.text));
    }

    // The count-down pictures shown until the run goes on.
    static List<int> CountDown()
    {
        var seen = new List<int>();
        Assert.True(Host.RunUntil(() =>
        {
            // IndexOf gives -1 when the shown sprite is not one of the count-down pictures.
            int n = Array.IndexOf(Hud.countDownSprites, Hud.countDown.sprite);
            // A picture is recorded only when it differs from the last one, so each number appears
            // once however many frames it stays.
            if (Hud.countDown.gameObject.activeSelf && (seen.Count == 0 || seen[^1] != n)) seen.Add(n);
            return Running;
        }, 10f));
        return seen;
    }

    [Fact]
    public void A_level_counts_down_then_the_ride_moves_time_distance_cursor_and_flags()
    {
        PlayerData data = TestGame.Boot();
        data.newBie = false; // as TestGame.Race, watching the count-down
        data.Buy(VehicleManager.instance.GetVehicleInfo(1));
        data.curLevel = 2;
        TestGame.Load(Scenes.Level);
        Assert.Equal(new[] { 3, 2, 1, 0 }, CountDown());
        Assert.False(Hud.countDown.gameObject.activeSelf);
        Assert.Equal("61.0", Hud.txtTime.text);
        TestGame.ClearRoad();
        var bike = BikeControlEx.instance;
        bike.gasPressed = true;
        // Stage 1 ends at 1600 / 3 = 533.3 m; riding on to 545 makes sure its flag has been
        // passed.
        Assert.True(Host.RunUntil(() => bike.posZ > 545, 30f)); // stage 1 of 3 ends at 533.3 m
        Assert.Equal(10f, Gain, 2);
        Assert.Equal("+ 10s", Hud.txtAddCurLevelTime.text);
        Assert.Equal(LM.time, float.Parse(Hud.txtTime.text), 1);
        Assert.InRange(bike.posZ / 1000f - float.Parse(Hud.txtDistance.text), 0f, 0.01f); // read a frame before
        // The cursor maps 0..1600 m onto -349..349, so at 800 m it should sit at 0.
        Assert.InRange(-349 + bike.posZ / 1600 * 698 - Hud.cursor.anchoredPosition.x, 0f, 1f); // bar -349..349
        Transform bar = Hud.progressBar.transform;
        // Only the first of the three stage flags has been passed, so it alone shows flagOn.
        Assert.Equal(new[] { Hud.flagOn, Hud.flagOff, Hud.flagOff }, Enumerable.Range(0, 3).Select(i => bar.GetChild(i).GetComponent<Image>().sprite));
    }

    [Fact]
    public void Time_out_opens_the_revive_panel_then_the_settlement_after_8s()
    {
        Ride(2);
        TimeOut();
        AssertPanel("1", "1");
        Assert.Equal("Time's up", Hud.txtGameOverTitle.text);
        // At 7.5 s after the time-out the settlement is still hidden.
        Host.Run(7.5f);
        Assert.False(Hud.settlement.background.isActive);
        // 9.5 s in all covers the 8 s panel and the second before the settlement.
        Host.Run(2f); // 8 s, then the settlement a second later
        Assert.True(Hud.settlement.background.isActive);
        Assert.Equal("×", Hud.settlement.txtMission.text);
    }

    [Fact]
    public void A_crash_outside_Endless_revives_by_itself_after_3_2s_with_3s_taken_off()
    {
        Ride(2);
        Car(6f, crash: true);
        // The run stops within a second of the bike reaching the car 6 ahead.
        Assert.True(Host.RunUntil(() => !Running, 1f));
        float left = LM.time;
        Host.Run(3.1f);
        // After 3.1 s the run is still stopped; it must resume within 0.3 s more, near 3.2 s.
        Assert.False(Running);
        Assert.True(Host.RunUntil(() => Running, 0.3f));
        // The clock stands while the run is stopped, so exactly 3 s come off the time left at the
        // crash.
        Assert.Equal(left - 3, LM.time, 2);
        Assert.False(Panel || Data.reviveCount > 0);
    }

    [Fact]
    public void A_crash_in_Endless_opens_the_revive_panel()
    {
        Ride(111);
        Car(6f, crash: true);
        Host.Run(1.5f);
        AssertPanel("1", "1");
        Assert.Equal("Crashed", Hud.txtGameOverTitle.text);
        Assert.False(Hud.playVideoBtn.activeSelf); // the ad network has no video
    }

    [Fact]
    public void A_diamond_revive_charges_1_then_3_and_adds_15s_until_no_revive_is_left()
    {
        Ride(2);
        // Bike 1 has 1 life, so one extra gives the 2 lives shown.
        Data.addMotorLife = 1; // bike 1: 1 + 1 lives
        Data.diamond = 4;
        TimeOut();
        AssertPanel("2", "1");
        // The first revive costs 1, leaving 3 of the 4 diamonds.
        Hud.OnPlayDiamond();
        Assert.Equal(3, Data.diamond);
        Assert.True(Host.RunUntil(() => Running, 2f));
        // A revive after a time-out starts the clock at 15 s.
        Assert.Equal(15f, LM.time, 2);
        TimeOut();
        // The second costs 2 * 1 + 1 = 3, leaving 0.
        AssertPanel("1", "3");
        Hud.OnPlayDiamond();
        Assert.Equal(0, Data.diamond);
        Assert.True(Host.RunUntil(() => Running, 2f));
        TimeOut();
        // Both lives are spent, so a third time-out skips the panel.
        Assert.False(Panel); // no revive left: the settlement
        Host.Run(1f);
        Assert.True(Hud.settlement.background.isActive);
    }

    [Fact]
    public void Too_few_diamonds_opens_the_purchase_and_unpaid_changes_nothing()
    {
        Ride(2);
        TimeOut();
        int asked = Billing.BillingService.requests;
        // With 0 diamonds the press starts a billing request, which is left unpaid here.
        Hud.OnPlayDiamond();
        Assert.Equal(asked + 1, Billing.BillingService.requests);
        Assert.Equal((0, 0), (Data.diamond, Data.reviveCount));
        Assert.True(Panel);
        Host.Run(2f);
        // Two seconds later the run still waits on the panel.
        Assert.False(Running);
    }

    [Fact]
    public void Pause_freezes_the_run_and_continue_counts_3_2_1_0_on_real_time_then_runs()
    {
        var bike = Ride(2);
        // An interstitial is loaded first, so the pause can show it and the count rises to 1.
        Ad.LoadInterstitial();
        Hud.OnPause();
        Assert.Equal((0f, true, 1), (Time.timeScale, Paused, Ad.interstitialsShown));
        float left = LM.time, z = bike.posZ;
        // With timeScale 0, two seconds of frames change neither the time left nor the bike's
        // position.
        Host.Run(2f);
        Assert.Equal((left, z), (LM.time, bike.posZ));
        Hud.OnContinue();
        Assert.False(Paused);
        float start = Time.realtimeSinceStartup;
        Assert.Equal(new[] { 3, 2, 1, 0 }, CountDown());
        // Four pictures a second apart on real time take about 4 s, even though the game's time
        // was stopped.
        Assert.InRange(Time.realtimeSinceStartup - start, 3.9f, 4.2f);
    }

    [Theory]
    [InlineData(false, false, true)]
    [InlineData(false, true, false)] // Escape is not for a new player
    [InlineData(true, false, true)]  // the app goes to the background
    public void Escape_and_the_app_going_to_the_background_pause(bool background, bool newBie, bool pauses)
    {
        Ride(2);
        Data.newBie = newBie;
        if (background) Host.ApplicationPause(true);
        else { Input.Press(KeyCode.Escape); Host.Step(); }
        Assert.Equal(pauses, Paused);
        // timeScale stays 1 when Escape is ignored for a new player.
        Assert.Equal(pauses ? 0f : 1f, Time.timeScale);
    }

    [Fact]
    public void Back_to_garage_clears_the_free_bike_and_lucky_task_and_loads_StartGarage()
    {
        Ride(2);
        Hud.OnPause();
        // Free-bike and lucky-task state is set after the pause so the leave must clear it.
        Data.UseFreeBike = Data.onLuckyTask = true;
        Data.luckyLevelId = 2;
        Data.luckyMotorId = 8;
        Hud.BackToEntryScene();
        // One frame loads the garage scene.
        Host.Step();
        Assert.Equal(Scenes.Garage, SceneManager.GetActiveScene().name);
        Assert.Equal((false, false, 0, 0), (Data.UseFreeBike, Data.onLuckyTask, Data.luckyLevelId, Data.luckyMotorId));
        // The pause left timeScale at 0, so leaving must put it back to 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void The_rate_prompt_pays_500_gold_once_the_player_is_back_from_rating()
    {
        Ride(2);
        int gold = Data.gold;
        Hud.ShowRate(true);
        // A fifth of a second lets the prompt come up.
        Host.Run(0.2f);
        Assert.True(Hud.rateGO.gameObject.activeSelf);
        Hud.OnRate();
        Host.ApplicationFocus(false);
        // The player leaving the app to rate and coming back is what pays the 500 gold.
        Host.ApplicationFocus(true);
        Assert.Equal(gold + 500, Data.gold);
        Assert.False(Data.canRate || Hud.rateGO.gameObject.activeSelf);
        // A further return to the app pays nothing more, since canRate is now false.
        Host.ApplicationFocus(true);
        Assert.Equal(gold + 500, Data.gold);
    }

    [Fact]
    public void Closing_the_rate_prompt_stops_it()
    {
        Ride(2);
        Hud.ShowRate(true);
        Host.Run(0.2f);
        Hud.OnCloseRate();
        Assert.Equal((false, false, false), (Hud.rateGO.gameObject.activeSelf, Hud.backGround.isActive, Data.canRate));
    }

    [Fact]
    public void The_overtake_guide_shows_and_closes()
    {
        Ride(2);
        Hud.ShowGuideOverTake();
        Assert.True(Hud.guideOvertake.activeSelf);
        Hud.CloseGuideOverTake();
        Assert.False(Hud.guideOvertake.activeSelf);
        Assert.True(Data.guideOverTake);
    }

    [Theory]
    [InlineData(false, false, "2", "3")] // own bike 1: 1 life + 2 extra - 1 diamond revive; price 2*1+1
    [InlineData(true, false, "3", "1")]  // lucky task on bike 8
    [InlineData(false, true, "2", "1")]  // free bike: the cheapest unowned above bike 1, 2 and 3 is bike 4
    public void Revive_panel_lives_and_price(bool lucky, bool free, string lives, string price)
    {
        Ride(2);
        if (lucky) { Data.onLuckyTask = true; Data.luckyMotorId = 8; }
        else if (free) { Data.Buy(VehicleManager.instance.GetVehicleInfo(2)); Data.Buy(VehicleManager.instance.GetVehicleInfo(3)); Data.UseFreeBike = true; }
        else { Data.addMotorLife = 2; Data.reviveCount = Data.diamondReviveCount = 1; }
        TimeOut();
        AssertPanel(lives, price);
    }

    [Fact]
    public void An_auto_revive_with_under_3s_left_runs_out_of_time()
    {
        Ride(2);
        // With 2 s left, the 3 s an auto revive takes off leaves no time.
        LM.time = 2f;
        Car(6f, crash: true);
        Host.Run(3.5f);
        Assert.Equal("Time's up", Hud.txtGameOverTitle.text);
        AssertPanel("1", "1");
    }

    [Fact]
    public void Overtakes_add_combo_score_and_2s_every_fifth_0_1s_otherwise()
    {
        var bike = Ride(2);
        // Five standing cars in the right lane, 10 m apart, are overtaken one after another.
        for (int i = 1; i <= 5; i++) Car(10f * i);
        Assert.True(Host.RunUntil(() => Hud._totalOverTakeNum == 4, 5f));
        // The first four overtakes add 0.1 s each.
        Assert.Equal(4 * 0.1f, Gain, 3);
        Assert.True(Host.RunUntil(() => Hud._totalOverTakeNum == 5, 2f));
        Assert.Equal(4 * 0.1f + 2f, Gain, 3);
        Assert.Equal("Combo  X  5", Hud.txtOverTakeCount.text);
        // The combos score 100 + 200 + 300 + 400 + 500 = 1500 on top of the distance.
        Assert.InRange(LM.totalScore - bike.posZ, 1497f, 1500.5f); // 100 + 200 + ... + 500
    }

    [Fact]
    public void Stages_add_passTime_but_the_finish_opens_the_win_settlement()
    {
        Ride(2);
        // The gas held since Ride carries the bike to the finish within 60 s.
        Assert.True(Host.RunUntil(() => Hud.settlement.background.isActive, 60f));
        Assert.Equal(20f, Gain, 2); // two stage flags of 10 s; the third is the finish
        Assert.Equal("√", Hud.settlement.txtMission.text);
    }

    [Fact]
    public void Pausing_while_paused_does_nothing()
    {
        Ride(2);
        Hud.OnPause();
        // The interstitial is loaded only after the first pause, so any further pause would have
        // to show it.
        Ad.LoadInterstitial();
        Hud.OnPause();
        Input.Press(KeyCode.Escape);
        Host.Step();
        Host.ApplicationPause(true);
        // No repeat pause by button, Escape or the app going to the background may show the
        // interstitial.
        Assert.Equal(0, Ad.interstitialsShown);
    }
}
