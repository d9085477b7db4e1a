// The start-up through "Entry" (Bootstrap) and the saved progress (PlayerData).
// Times are kept as float file-time ticks (rounded to about 15 minutes), so tests move them by hours or days.
using System;
using System.IO;
using System.Linq;
using ClientCore;
using UnityEngine;
using Xunit;

public class StartupTests
{
    /// <summary>
    /// Counts the live transforms named "Global". The tests expect exactly one, so loading Entry
    /// again must not build a second set of globals.
    /// </summary>
    static int Globals() => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Global");

    /// <summary>
    /// Stores the last start in PlayerPrefs as daysAgo days in the past, where the next load reads
    /// it. For example, 1.5 places it a day and a half back, which is one whole day by the streak
    /// rules.
    /// </summary>
    static void SetLastStart(double daysAgo) =>
        PlayerPrefs.SetFloat(PlayerData.LAST_START_TIME_KEY, DateTime.UtcNow.AddDays(-daysAgo).ToFileTimeUtc());

    /// <summary>
    /// Gives signed hours from now to t, negative for the past. A stamp written during the same
    /// boot therefore reads close to 0.
    /// </summary>
    static double HoursFromNow(DateTime t) => (t.ToUniversalTime() - DateTime.UtcNow).TotalHours;

    [Fact]
    public void First_boot_makes_the_globals_stamps_the_timers_once_and_a_restart_keeps_them()
    {
        // A fixed seed makes the special-pack draw repeatable, although the check below still
        // accepts every possible offset.
        UnityEngine.Random.InitState(3);
        string dir = TestGame.Fresh();
        WWindow loading = UIManagerT.Singleton.ShowWindow("StartGarageLoadingPanel");
        // The panel is kept across the scene load, so its being gone afterwards shows that the
        // Entry start-up destroyed it itself.
        UnityEngine.Object.DontDestroyOnLoad(loading.gameObject);
        TestGame.Load(Scenes.Entry);
        PlayerData data = PlayerData.instance;

        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(loading == null);
        Assert.Equal(1, Globals());
        Assert.True(LevelManager.instance != null && SoundManger.instance != null && MusicManager.instance != null);
        Assert.NotNull(AdManager.instance.curAd);
        Assert.Equal(1, data.GetBoughtGlove(1).id);
        // The special pack opens (0..3 + 2) * 12 hours ahead; free coins are open at once.
        double special = HoursFromNow(data.specialPackageTime);
        // For example, an offset of 0..3 plus 2 gives 2..5, and times 12 that is 24, 36, 48 or 60
        // hours. The quarter-hour tolerance covers the rounding of the stored ticks.
        Assert.Contains(new[] { 24, 36, 48, 60 }, h => Math.Abs(special - h) < 0.25);
        Assert.True(data.CanGetFreeCoin());
        Assert.InRange(HoursFromNow(data.firstStartTime), -0.25, 0.25);
        Assert.Equal(0, data.continueStartDay);
        Assert.True(data.showNovicePackage);

        // The globals outlive the garage; a second start on the same folder keeps the first stamp and the streak.
        TestGame.Load(Scenes.Garage);
        Assert.True(LevelManager.instance != null);
        // Reads the raw stored floats so the restart can be compared exactly, without going
        // through a DateTime conversion.
        float first = PlayerPrefs.GetFloat(PlayerData.FIRST_START_TIME_KEY);
        float specialStored = PlayerPrefs.GetFloat(PlayerData.SPECIAL_PACKAGE_TIME_KEY);
        // The restart falls on the same day, so the streak read back must stay at this value.
        data.continueStartDay = 2;
        // Reuses the same folder, so the first run's data is what the second start sees.
        TestGame.Fresh(dir);
        TestGame.Load(Scenes.Entry);
        Assert.Equal(first, PlayerPrefs.GetFloat(PlayerData.FIRST_START_TIME_KEY));
        Assert.Equal(specialStored, PlayerPrefs.GetFloat(PlayerData.SPECIAL_PACKAGE_TIME_KEY));
        Assert.Equal(2, PlayerData.instance.continueStartDay);
        Assert.Equal(1, Globals());
    }

    [Fact]
    public void Back_to_entry_from_the_garage_only_destroys_the_level_canvas()
    {
        PlayerData data = TestGame.Boot();
        LevelManager globals = LevelManager.instance;
        WWindow canvas = UIManagerT.Singleton.ShowWindow("LevelCanvas");
        // The canvas is hidden and kept across loads, so only BackToEntryScene can remove it.
        canvas.gameObject.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(canvas.gameObject);
        TestGame.Load(Scenes.Garage);
        Host.Run(0.5f);
        data.showNovicePackage = false;
        // The 1.5-day gap is there to show whether the first-boot streak logic runs again on the
        // way back.
        SetLastStart(1.5);   // a first boot would count this as the next day

        GaragePanel.instance.BackToEntryScene();
        Host.Step();

        Assert.True(canvas == null);
        // The same instance shows that the return to Entry did not rebuild the globals. The
        // unchanged streak and novice flag below show that the first-boot updates were skipped
        // too.
        Assert.Same(globals, LevelManager.instance);
        Assert.Equal(1, Globals());
        Assert.Equal(0, data.continueStartDay);
        Assert.False(data.showNovicePackage);
    }

    [Fact]
    public void Save_then_a_fresh_PlayerData_loads_levels_bikes_with_attribute_levels_gloves_and_marks()
    {
        PlayerData data = TestGame.Boot();
        string dir = Application.persistentDataPath;
        // Levels are unlocked out of order. The last unlocked level is still 5, and level 1 reads
        // as unlocked without being unlocked here.
        data.UnlockLevel(5);
        data.UnlockLevel(2);
        // Only mark 12 is unlocked here, yet mark 11 is also expected after the load.
        data.UnlockSpecialMark(12);
        data.Buy(VehicleManager.instance.GetVehicleInfo(1));
        VehicleInfo bike = data.Buy(VehicleManager.instance.GetVehicleInfo(3));
        // Buying a bike already owned returns null, and so does buying glove 1, which the first
        // boot already owns.
        Assert.Null(data.Buy(VehicleManager.instance.GetVehicleInfo(3)));
        Assert.Null(data.BuyGlove(GloveManager.instance.GetGloveInfo(1)));
        data.BuyGlove(GloveManager.instance.GetGloveInfo(3));
        // The levels are written straight onto the returned VehicleInfo, and they appear after the
        // load, so Buy returns the entry that gets saved.
        bike.attrLevel[0] = 2;
        bike.attrLevel[2] = 1;
        data.gold = 4321;
        data.Save();

        // A fresh start on the same folder yields a new PlayerData.instance that reads this save.
        TestGame.Fresh(dir);
        PlayerData loaded = PlayerData.instance;

        Assert.NotSame(data, loaded);
        Assert.Equal(new[] { true, true, false, false, true }, new[] { 1, 2, 3, 4, 5 }.Select(loaded.IsUnlock));
        Assert.Equal(5, loaded.GetLastUnlockLevel());
        Assert.True(loaded.IsUnlockSpecialMark(11) && loaded.IsUnlockSpecialMark(12));
        Assert.NotNull(loaded.GetBoughtVehicle(1));
        Assert.Null(loaded.GetBoughtVehicle(2));
        VehicleInfo back = loaded.GetBoughtVehicle(3);
        Assert.Equal(new[] { 2, 0, 1 }, back.attrLevel.Select(l => (int)l));
        // vehicles.csv bike 3: speed 140..190 and handling 28..45 over 6 levels.
        Assert.Equal(140 + 50 * 2 / 6f, back.attr[0], 3);
        // Worked example: 28 + 17 * 1 / 6 ≈ 30.833.
        Assert.Equal(28 + 17 * 1 / 6f, back.attr[2], 3);
        Assert.NotNull(loaded.GetBoughtGlove(1));
        Assert.NotNull(loaded.GetBoughtGlove(3));
        Assert.Null(loaded.GetBoughtGlove(2));
        Assert.Equal(4321, loaded.gold);
    }

    [Theory]
    [InlineData(2, 1.5, 3, new[] { 1, 2, 3, 4, 5 })]   // the next day: +1
    [InlineData(4, 1.5, 4, new[] { 1, 2, 3, 4 })]      // past the top: held at 4, day 5's mark cleared
    [InlineData(3, 3.5, 0, new int[0])]                // a longer gap: reset, every mark cleared
    [InlineData(3, 0.5, 3, new[] { 1, 2, 3, 4, 5 })]   // the same day: nothing
    public void A_restart_updates_the_daily_streak_by_the_whole_days_since_the_last_start(int streak, double daysAgo, int expected, int[] marksLeft)
    {
        string dir = TestGame.Fresh();
        TestGame.Load(Scenes.Entry);
        PlayerData.instance.continueStartDay = streak;
        // Sets the daily prize marks for days 1..5, so the test can see which marks the restart
        // clears.
        for (int d = 1; d <= 5; d++) PlayerPrefs.SetInt(DailyPrizeManager.DAILY_PRIZE_KEY + d, 1);
        SetLastStart(daysAgo);

        TestGame.Fresh(dir);
        TestGame.Load(Scenes.Entry);

        Assert.Equal(expected, PlayerData.instance.continueStartDay);
        Assert.Equal(marksLeft, Enumerable.Range(1, 5).Where(d => PlayerPrefs.HasKey(DailyPrizeManager.DAILY_PRIZE_KEY + d)));
        // The last start moves to now only when a whole day has passed.
        double lastStart = daysAgo >= 1 ? 0 : -daysAgo * 24;
        Assert.InRange(HoursFromNow(PlayerData.instance.lastPlayDay), lastStart - 0.25, lastStart + 0.25);
    }

    [Theory]
    [InlineData(true, true, true, 0)]     // novice first
    [InlineData(false, true, true, 1)]    // then special
    [InlineData(false, false, true, 2)]   // then gold
    [InlineData(false, false, false, 3)]  // else recommended
    public void First_boot_flags_exactly_one_offer_pack_by_priority(bool novice, bool special, bool goldPack, int flagged)
    {
        TestGame.Fresh();
        PlayerData data = PlayerData.instance;
        // The purchase flags are set before Entry loads, because the start-up reads them when it
        // picks the offer.
        data.noviceIap = novice;
        data.haveSpecialPackage = special;
        data.goldPackageIap = goldPack;

        TestGame.Load(Scenes.Entry);

        bool[] flags = { data.showNovicePackage, data.showSpecialPackage, data.showgoldPackage, data.showRecommendPackage };
        // Exactly one flag is true, at index flagged, in the order novice, special, gold,
        // recommended.
        Assert.Equal(Enumerable.Range(0, 4).Select(i => i == flagged), flags);
    }

    [Fact]
    public void Load_of_a_save_older_than_build_3_reads_no_marks_block_and_gets_mark_11()
    {
        string dir = TestGame.Fresh();
        Directory.CreateDirectory(dir);
        using (var w = new BinaryWriter(File.Create(Path.Combine(dir, "save.dat"))))
        {
            // The layout is a count followed by that many level ids.
            w.Write(2); w.Write(1); w.Write(3);                   // levels 1, 3
            // The layout is a count, then a vehicle id followed by its three attribute levels.
            w.Write(1); w.Write(2); w.Write(1); w.Write(0); w.Write(4);   // bike 2 at levels 1, 0, 4
            w.Write(1); w.Write(2);                               // glove 2
            // With build code 2 these trailing ints must be ignored, so mark 13 stays locked.
            w.Write(1); w.Write(13);                              // bytes past the old format: not a marks block
        }
        // A build code below 3 tells the loader the file has no marks block.
        PlayerPrefs.SetInt(PlayerData.SAVE_BUILD_CODE_KEY, 2);

        // The first access creates the instance and reads the save, with no scene load.
        PlayerData data = PlayerData.instance;

        Assert.True(data.IsUnlock(3));
        Assert.Equal(new[] { 1, 0, 4 }, data.GetBoughtVehicle(2).attrLevel.Select(l => (int)l));
        Assert.NotNull(data.GetBoughtGlove(2));
        Assert.Null(data.GetBoughtGlove(1));
        // Mark 11 is present without any marks block, as it was after the save test.
        Assert.True(data.IsUnlockSpecialMark(11));
        Assert.False(data.IsUnlockSpecialMark(13));
    }
}
