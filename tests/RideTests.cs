// Riding, hits and crashes in the level scene. Tables: bike 1 Speed 120..160, Security 20
// (levels 5); bike 2 Speed max 175; bike 3 Speed 140..190 (6 levels); bike 7 Speed max 255. Level 2
// is Day, 6 Night, 8 Dusk. km/h = moveSpeed * 2.5. The scene's bike collider is 2 long, cars 4.5.
using System;
using UnityEngine;
using Xunit;

public class RideTests
{
    /// <summary>
    /// Races on level group 2 with setup applied to the player before the run.
    /// </summary>
    static BikeControlEx Ride(Action<PlayerData> setup) => TestGame.Race(2, setup);

    // A car at (bike x + dx, bike z + dz); back > 0 moves its collider that far behind its posZ.
    static VehicleObject Car(float dx, float dz, float speed, bool opposite = false, float back = 0)
    {
        BikeControlEx bike = BikeControlEx.instance;
        var go = new GameObject("TestCar");
        go.transform.position = new Vector3(bike.posX + dx, 0, bike.posZ + dz);
        var car = go.AddComponent<VehicleObject>();
        car.curSpeed = speed;
        car.isOnOppositeLane = opposite;
        var box = go.AddComponent<BoxCollider>();
        // The collider is 4.5 long, as the header gives for cars.
        box.size = new Vector3(1.8f, 1.5f, 4.5f);
        // Shifting the centre by -back makes the collider reach that far behind the car's position
        // without moving the car.
        box.center = new Vector3(0, 0, -back);
        return car;
    }

    // Steps until the car is hit, removed or the run stops; returns the bike's position before that frame.
    static Vector3 StepToContact(VehicleObject car)
    {
        Vector3 before = BikeControlEx.instance.position;
        // At most 300 frames; the run also stops when the car is hit, removed or the state leaves
        // Running.
        for (int i = 0; i < 300 && !car.hasBeenHit && car.gameObject.activeSelf && GameStateManager.state == GameState.Running; i++)
        {
            // The position is taken before each step, so the value returned is where the bike
            // stood at the start of the contact frame; if no frame runs, it is the start position.
            before = BikeControlEx.instance.position;
            Host.Step();
        }
        return before;
    }

    [Fact]
    public void Throttle_raises_speed_gear_and_needles_up_to_the_Speed_attribute()
    {
        BikeControlEx bike = TestGame.Race(2);
        // ClearRoad leaves no traffic, so only the throttle acts on speed.
        TestGame.ClearRoad();
        bike.gasPressed = true;
        Host.Run(2f);
        // After 2 s the speed is somewhere between 15 and 47, still short of the 48 cap.
        Assert.InRange(bike.moveSpeed, 15f, 47f);
        Assert.Equal("3", bike.gearDisplay.text);   // 40..121 km/h is gear 3
        Assert.True(bike.analogRpmIndicator.localEulerAngles.z > 10f);
        // Eight more seconds are enough to reach the cap and hold it.
        Host.Run(8f);
        // bike 1 at level 0: Speed 120 -> maxSpeed 48 (120 km/h); the dial's 240 degrees is 120 km/h
        Assert.Equal(48f, bike.moveSpeed, 3);
        Assert.Equal("120", bike.kmhDisplay.text);
        // 240 degrees at 120 km/h is 2 degrees per km/h.
        Assert.Equal(240f, bike.analogSpeedIndicator.localEulerAngles.z, 1);
        var sound = bike.GetComponentInChildren<RealisticEngineSound_mobile>();
        Assert.Equal(720f, sound.maxRPMLimit, 1);      // 48 * 2.5 * 6
        Assert.Equal(720f, sound.engineCurrentRPM, 1);
    }

    [Fact]
    public void Coasting_and_braking_lower_the_speed_to_the_minimum()
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.moveSpeed = 40;
        Host.Run(1f);
        // One second of coasting from 40 at 2 a second gives 38.
        Assert.Equal(38f, bike.moveSpeed, 1);   // coasting: 2 a second
        bike.brakePressed = true;
        Host.Run(1f);
        Assert.Equal(30f, bike.moveSpeed, 1);   // Security 20 / 2.5 = 8 a second
        // Four more seconds of braking would take 30 down by 32 to -2, but speed stops at the
        // minimum of 8.
        Host.Run(4f);
        Assert.Equal(8f, bike.moveSpeed, 3);
    }

    [Fact]
    public void Steering_leans_the_bike_turns_the_handle_and_moves_it_sideways()
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.moveSpeed = 20;
        bike.steerAmount = 1;
        Host.Run(0.25f);
        // Starting from x 1.5, a quarter second at speed 20 and full right steer must carry the
        // bike more than 1 to the right.
        Assert.True(bike.posX > 2.5f, "x " + bike.posX);
        // eulerAngles reports a negative lean as 360 minus it, so a right lean of 5 to 60 degrees
        // reads 300 to 355.
        Assert.InRange(bike.transform.eulerAngles.z, 300f, 355f);   // leaning right: negative z
        Assert.True(bike.bikeSteer.localEulerAngles.y > 5f);
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(8, true)]
    [InlineData(6, true)]
    public void Dusk_and_night_levels_light_the_bike(int group, bool lit)
    {
        BikeControlEx bike = TestGame.Race(group);
        // Level 2 is Day, 8 Dusk and 6 Night, so only groups 8 and 6 switch on the spot and
        // dashboard lights.
        Assert.Equal(lit, bike.spotLight.activeSelf);
        Assert.Equal(lit, bike.dashboardlight.activeSelf);
    }

    [Fact]
    public void The_hand_wears_the_glove_in_use()
    {
        // The glove is bought and put in use before the run starts, so the hand's material is set
        // when the bike is built.
        BikeControlEx bike = Ride(d => { d.BuyGlove(GloveManager.instance.GetGloveInfo(3)); d.curUseGlove = 3; });
        Material hand = bike.handAnimation.GetComponentInChildren<SkinnedMeshRenderer>().material;
        Assert.Equal("textures/gloves/glove_3", hand.GetTexture("_MainTex").name);
    }

    [Theory]
    [InlineData("newbie", 64f)]       // bike 1 max 160
    [InlineData("free", 70f)]         // cheapest unowned bike above bike 1: bike 2, max 175
    [InlineData("lucky", 102f)]       // lucky bike 7, max 255
    [InlineData("owned", 59.3333f)]   // bike 3 at Speed level 1: 140 + 50 / 6
    public void Max_speed_comes_from_the_bike_kind(string kind, float max)
    {
        BikeControlEx bike = Ride(d =>
        {
            if (kind == "newbie") d.newBie = true;
            if (kind == "free") d.UseFreeBike = true;
            if (kind == "lucky") { d.onLuckyTask = true; d.luckyMotorId = 7; d.luckyLevelId = 2; }
            if (kind == "owned") { d.Buy(VehicleManager.instance.GetVehicleInfo(3)).attrLevel[0] = 1; d.curUseVehicle = 3; }
        });
        // maxSpeed is the Speed value divided by 2.5: 160/2.5 = 64, 175/2.5 = 70, 255/2.5 = 102,
        // and (140 + 50/6)/2.5 = 148.33/2.5 = 59.33.
        Assert.Equal(max, bike.maxSpeed, 3);
    }

    [Theory]
    [InlineData(12f, "2")]   // 30 km/h
    [InlineData(40f, "3")]   // 100 km/h
    [InlineData(60f, "4")]   // 150 km/h: above 11900 / (16.5 * 5.955) = 121 km/h
    public void Gear_follows_the_wheel_revs(float speed, string gear)
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.moveSpeed = speed;
        // One frame lets the gear display follow the speed set directly.
        Host.Step();
        Assert.Equal(gear, bike.gearDisplay.text);
    }

    [Fact]
    public void A_slow_edge_scrape_pins_and_slows_once_per_contact()
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        // Full left steer at 36 drives the bike into the left edge without crashing.
        bike.moveSpeed = 36;   // 90 km/h, below crashSpeed 96
        bike.steerAmount = -1;
        Assert.True(Host.RunUntil(() => bike.isScrapingLeft, 2f));
        // 36 - 32.5 = 3.5, below the minimum, so the speed lands on 8.
        Assert.Equal(8f, bike.moveSpeed, 3);   // max(8, speed - 32.5)
        Assert.True(Camera.main.GetComponent<CameraShaker>().shakeAmount > 0.3f);
        Host.Run(0.2f);
        // The bike is held within 0.2 inside LEFT_BORDER_TERRAIN rather than passing it.
        Assert.InRange(bike.posX, GlobalConfig.LEFT_BORDER_TERRAIN - 0.2f, GlobalConfig.LEFT_BORDER_TERRAIN);
        bike.moveSpeed = 30;
        Host.Step();
        // Speed 30 on the same contact loses under 0.1 in a frame, so the slowdown is not applied
        // a second time.
        Assert.True(bike.moveSpeed > 29.9f);
        Assert.Equal(GameState.Running, GameStateManager.state);
    }

    [Theory]
    [InlineData("edge")]
    [InlineData("fast")]       // 100 km/h on a 25 km/h car: closing 75 km/h
    [InlineData("opposite")]   // even at 25 km/h
    public void Crashes_end_the_run_through_HUD_GameOver(string how)
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        int crashes = PlayerData.instance.totalCrash;
        // Clearing the log first means the GameOver line found must come from this crash.
        Debug.lines.Clear();
        bike.moveSpeed = how == "opposite" ? 10 : 40;
        // The edge row crashes by steering into the left edge at 100 km/h, above crashSpeed 96;
        // the other rows place a car 6 ahead, at 10 for fast and 5 on the opposite lane.
        if (how == "edge") bike.steerAmount = -1;
        else Car(0, 6, how == "fast" ? 10 : 5, how == "opposite");
        Assert.True(Host.RunUntil(() => GameStateManager.state == GameState.Finished, 3f));
        Assert.True(bike.crash);
        Assert.Equal(crashes + 1, PlayerData.instance.totalCrash);
        Assert.True(HUD.instance.effect.gameObject.activeSelf);
        Assert.Contains("GameOverGameOverGameOverGameOver", Debug.lines);
    }

    [Theory]
    [InlineData(0f, 0f, -0.35f, 0f, 8.4f)]     // side contact, bike left of the car: car speed less 4 km/h
    [InlineData(-0.5f, 0f, 0.35f, 0f, 8.4f)]   // bike right of the car: nudged right
    [InlineData(0f, 5f, 0f, -0.5f, 4.8f)]      // rear contact (car's collider reaches back): less 13 km/h, nudged back
    public void A_slow_car_ahead_slows_the_bike_to_its_speed_and_nudges_it(float dx, float back, float nudgeX, float nudgeZ, float speed)
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.moveSpeed = 20;   // on a car at 10: closing 25 km/h
        // Placing the car 4 + back ahead and its collider back behind that leaves the collider's
        // front end 4 ahead of the bike in every row.
        VehicleObject car = Car(dx, 4 + back, 10, false, back);
        Vector3 before = StepToContact(car);
        Assert.True(car.hasBeenHit);
        // The bike takes the car's speed less a margin: 10 - 4/2.5 = 8.4 from the side, 10 -
        // 13/2.5 = 4.8 from behind.
        Assert.Equal(speed, bike.moveSpeed, 3);
        Assert.Equal(before.x + nudgeX, bike.posX, 3);
        // The contact frame applies the nudge and one 1/60 s frame of travel at the new speed, for
        // example 8.4/60 = 0.14.
        Assert.Equal(before.z + nudgeZ + speed / 60f, bike.posZ, 3);
        Assert.Equal(GameState.Running, GameStateManager.state);
    }

    [Fact]
    public void A_car_already_behind_is_removed_and_the_bike_rides_on()
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.moveSpeed = 20;
        VehicleObject car = Car(0, -3, 20);
        Host.Run(0.1f);
        Assert.False(car.gameObject.activeSelf);
        // A car 3 behind at the same speed never reaches the bike, so x stays at its start of 1.5.
        Assert.Equal(1.5f, bike.posX, 3);
        Assert.Equal(19.8f, bike.moveSpeed, 3);   // only 0.1 s of coasting
    }

    [Fact]
    public void A_new_players_bump_slides_back_15_over_2s_then_reaches_UINewBie()
    {
        // Unlike TestGame.Race, the player stays new here, so the new-player handling of a hit
        // applies.
        TestGame.Boot();
        TestGame.Load(Scenes.Level);
        Assert.True(Host.RunUntil(() => GameStateManager.state == GameState.Running, 10f));
        TestGame.ClearRoad();
        Host.Step();   // a new player starts 2 to the right
        BikeControlEx bike = BikeControlEx.instance;
        bike.moveSpeed = 20;
        // A standing car 12 ahead is struck at speed 20.
        Vector3 hit = StepToContact(Car(0, 12, 0));
        Assert.Equal(GameState.Finished, GameStateManager.state);
        Assert.Equal(20f, bike.moveSpeed, 3);   // a new player does not coast
        float start = Time.time;
        Assert.True(Host.RunUntil(() => UINewBie.instance.hitTip.activeSelf, 3f));
        Assert.InRange(Time.time - start, 1.95f, 2.05f);
        // Compared to the nearest whole unit: the bike ends 15 behind where it stood when the hit
        // frame began.
        Assert.Equal(hit.z - 15f, bike.posZ, 0);
        Assert.Equal(GameState.Running, GameStateManager.state);
    }

    [Fact]
    public void A_coin_counts_and_disappears()
    {
        TestGame.Race(2);
        TestGame.ClearRoad();
        var coin = new GameObject("Coin") { tag = "Coin" };
        // The coin sits at x 1.5, the lane the bike starts in, 5 ahead, so one second of riding
        // reaches it.
        coin.transform.position = new Vector3(1.5f, 0, 5);
        coin.AddComponent<BoxCollider>();
        Host.Run(1f);
        Assert.Equal(1, LevelManager.instance.goldCollection);
        Assert.False(coin.activeSelf);
        Assert.Equal("1", HUD.instance.txtGold.text);
    }

    [Fact]
    public void After_a_crash_the_bike_respawns_at_x_1_5_and_blinking_it_hits_nothing()
    {
        BikeControlEx bike = TestGame.Race(2);
        TestGame.ClearRoad();
        bike.moveSpeed = 40;
        bike.steerAmount = -1;
        // Steering left at 40 makes the edge crash of the crash test; steering is released so the
        // respawned bike rides straight.
        Assert.True(Host.RunUntil(() => GameStateManager.state == GameState.Finished, 3f));
        bike.steerAmount = 0;
        Assert.True(Host.RunUntil(() => GameStateManager.state == GameState.Running, 4f));
        Host.Step();
        // One frame after running resumes, the bike is back at x 1.5 whatever x it crashed at.
        Assert.Equal(1.5f, bike.posX, 3);
        VehicleObject car = Car(0, 2, 0);
        Host.Run(0.3f);
        Assert.False(car.hasBeenHit);
        Assert.True(car.gameObject.activeSelf);
        // The standing car 2 ahead is passed through while the bike blinks, and the speed stays at
        // the minimum of 8 instead of coasting lower.
        Assert.Equal(8f, bike.moveSpeed, 3);
    }
}
