/*
 * Keeps one shared record of a player's progress, currency, purchase flags and counters, reached
 * through the lazily built instance property. Nearly all scalar values live in Unity PlayerPrefs:
 * each getter reads its key afresh, falling back to a per-value default when the key is missing,
 * and each setter writes straight back, so the Obscured backing fields only mirror the last value
 * read or written. Unlocked level groups, unlocked special marks, bought vehicles and bought
 * gloves are kept in lists that Save writes to save.dat under the persistent data path and Load
 * reads back in the same fixed order. Times are stored as file-time tick counts through the float
 * PlayerPrefs calls, and the gold, diamond and current-level setters notify listeners through
 * callbacks.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class PlayerData
{
    /// <summary>
    /// Save stamps this value into saveBuildCode before writing the file, and Load reads the
    /// special-mark block only when the stored code is 3 or more, so changing the file layout needs
    /// a new value here and a matching branch in Load.
    /// </summary>
    public const int BUILD_CODE = 4;
	/// <summary>
	/// Built once by the instance getter; every other member relies on that getter having run
	/// BuyGlove and Load first.
	/// </summary>
	private static PlayerData _instance;
	/// <summary>
	/// The string value, not the constant's name, is the PlayerPrefs key, so changing any of these
	/// strings makes existing players' stored values read as their defaults.
	/// </summary>
	public static string FIRST_START_TIME_KEY = "firstStartTime";
	public static string LAST_START_TIME_KEY = "lastStartTime";
	public static string SPECIAL_PACKAGE_TIME_KEY = "SpecailPackageTimeKey";
	public static string LUCKY_TASK_TIME_KEY = "LuckyTaskTimeKey";
	public static string FREE_COIN_TIME_KEY = "FreeCoinTimeKey";
	public static string FREE_COIN_INTERVAL_TIME_KEY = "FreeCoinIntervalTimeKey";
	public static string TOTAL_FREE_COIN_KEY = "TotalFreeCoin";
	/// <summary>
	/// Like the other Obscured fields below, this is overwritten on every get from PlayerPrefs, so
	/// PlayerPrefs stays the source of truth and the field never holds a value of its own between
	/// calls.
	/// </summary>
	ObscuredInt _totalFreeCoin;
	public static string CONTINUE_START_DAY = "continueStartDay";
	int _curUseVehicle;
	public static string USE_VEHICLE_KEY = "UseVehicle";
	public static string USE_GLOVE_KEY = "UseGlove";
	public static string LAST_SPECIAL_LEVEL = "LastSpecailLevel";
	public static string LAST_MULTIPLAYER_LEVEL = "LastMuiltPlayerLevel";
	public static string GOLD_KEY = "GoldKey";
	ObscuredInt _gold;
	/// <summary>
	/// Called by the gold setter with the new value after it has been written to PlayerPrefs; it is
	/// not called when gold is only read.
	/// </summary>
	public System.Action<int> onChangeGold;
	public static string DIAMOND_KEY = "DiamondKey";
	ObscuredInt _diamond;
	public System.Action<int> onChangeDiamond;
	public static string LAST_LEVEL_TYPE_KEY = "LastLevelTypeKey";
	ObscuredInt _lastLevelType;
	public static string SAVE_BUILD_CODE_KEY = "SaveBuildCodeKey";
	ObscuredInt _saveBuildCode;
	public static string LUCKY_MOTORID_KEY = "LuckyMotorIdKey";
	ObscuredInt _luckyMotorId;
	public static string LUCKY_LEVELID_KEY = "LuckyLevelIdKey";
	ObscuredInt _luckyLevelId;
	public static string LUCKY_MULTIPLE_KEY = "LuckyMultipleKey";
	ObscuredInt _luckyMultiple;
	public static string ADD_MOTOR_LIFE_KEY = "AddMotorLifeKey";
	ObscuredInt _addMotorLife;
	public static string UNLOCK_MOTOR_KEY_KEY = "UnlockMotorKeyKey";
	ObscuredInt _unlockMotorKey;
	public static string TOTAL_GOLD_KEY = "TotalGoldKey";
	ObscuredInt _totalGold;
	public static string TOTAL_DIAMOND_KEY = "TotalDiamondKey";
	ObscuredInt _totalDiamond;
	public static string TOTAL_GAME_PLAYED_KEY = "TotalGamePlayedKey";
	ObscuredInt _totalGamePlayed;
	public static string TOTAL_CANCEL_PAY_KEY = "TotalCancelPayKey";
	ObscuredInt _totalCancelPayKey;
	public static string TOTAL_OPEN_PAY_KEY = "TotalOpenPayKey";
	ObscuredInt _totalOpenPayKey;
	public static string HAVE_SPECIAL_PACKAGE_KEY = "HaveSpecailPackageKey";
	bool _haveSpecialPackage = false;
	public static string FIRST_LUCKY_TASK_KEY = "FirstLuckyTaskKey";
	bool _firstLuckyTask = true;
	public static string SHOW_SPECIAL_PACKAGE_KEY = "ShowSpecailPackageKey";
	bool _showSpecialPackage = false;
	public static string SHOW_RECOMMEND_PACKAGE_KEY = "ShowRecommendPackageKey";
	bool _showRecommendPackage = false;
	public static string TOTAL_CONSUME_KEY = "TotalConsumeKey";
	ObscuredFloat _totalConsume;
	public static string TOTAL_DISTANCE_KEY = "TotalDistanceKey";
	ObscuredFloat _totalDistance;
	public static string TOTAL_TIME_KEY = "TotalTimeKey";
	ObscuredInt _totalTime;
	public static string MAX_SPEED_KEY = "MaxSpeedKey";
	ObscuredInt _maxSpeed;
	public static string TOTAL_OVERTAKE_KEY = "TotalOvertakeKey";
	ObscuredInt _totalOvertake;
	public static string TOTAL_CRASH_KEY = "TotalCrashKey";
	ObscuredInt _totalCrash;
	public static string TOTAL_CONTINUES_KEY = "TotalContinuesKey";
	ObscuredInt _totalContinues;
	public static string PLAYER_EXP_KEY = "PlayerExpKey";
	ObscuredInt _playerExp;
	public static string PLAYER_NAME_KEY = "PlayerNameKey";
	ObscuredString _playerName;
	public static string CUR_LEVEL_KEY = "CurLevelKey";
	ObscuredInt _curLevel;
	public System.Action<int> onChangeCurLevel;
	public static string SHOW_UIDIFF = "ShowUIDiff";
	ObscuredBool _showUIdiff;
	public static string BEST_DISTANCE_KEY = "BetDistanceKey";
	ObscuredFloat _bestDistance;
	public static string TIMETRIAL_BEST_DISTANCE_KEY = "TimetrialBetDistanceKey";
	ObscuredFloat _timetrialBestDistance;
	public static string NEW_BIE_KEY = "NewBieKey";
	bool _newBie = true;
	public static string NEW_BIE_BUY_MOTOR_KEY = "NewBieBuyMotorKey";
	bool _newBieBuyMotor;
	public static string NO_ADS_KEY = "NoAdsKey";
	bool _noAds;
	public static string FIRST_SHOW_SPECIALIAP_KEY = "FirstShowSpecialIapKey";
	bool _firstShowSpecialIapKey = true;
	public static string SHOW_SPECIALIAP_ICON_KEY = "ShowSpecialIapIconKey";
	bool _showSpecialIapIcon;
	public static string CAN_BUY_GOLD_KEY = "CanBuyGoldKey";
	bool _canBuyGold = true;
	public static string CAN_BUY_GOLD_11_KEY = "CanBuyGold11Key";
	bool _canBuyGold11 = true;
	public static string CAN_BUY_GOLD_12_KEY = "CanBuyGold12Key";
	bool _canBuyGold12 = true;
	public static string CAN_BUY_DIAMOND_KEY = "CanBuyDiamondKey";
	bool _canBuyDiamond = true;
	public static string CAN_BUY_DIAMOND_14_KEY = "CanBuyDiamond14Key";
	bool _canBuyDiamond14 = true;
	public static string CAN_BUY_DIAMOND_15_KEY = "CanBuyDiamond15Key";
	bool _canBuyDiamond15 = true;
	public static string NOVICE_IAP_KEY = "NoviceIapKey";
	bool _noviceIap = true;
	public static string GOLD_PACKAGE_Iap_KEY = "GoldPackageIapKey";
	bool _goldPackageIap;
	public static string Gold_PACKAGE_TIME_KEY = "GoldPackageTimeKey";
	public static string FIRSTONLEVELFAILEDKEY = "FirstOnLevelFailedKey";
	bool _firstOnLevelFailed;
	public static string HAVEBUYDOUBLECOINKEY = "HaveBuyDoubleCoinKey";
	bool _haveBuyDoubleCoin;
	public static string HAVEUPBIKEATTRIBUTE = "HaveUpBikeAttribute";
	bool _haveUpBikeAttribute;
	public static string GUIDEOVERTAKE = "GuideOverTake";
	bool _guideOverTake;
	public static string CONTINUOUS_PASS_LEVEL_KEY = "ContinuousPassLevelKey";
	public static string CAN_RATE_KEY = "CanRateKey";
	bool _canRate = true;
	public static string COMBO_WIN_COUNT_KEY = "ComboWinCount"; 
	public static string FIRST_INTERSTITIAL_KEY = "FirstInterstitial";
	public static string TRACK_LEVEL_FIRST_KEY = "TRACK_LEVEL_KEY";
	public static string TRACK_LEVEL_TWICE_KEY = "TRACK_LEVEL_ONCE_KEY";
	public static string DIAMOND_REVIVE_COUNT_KEY = "DiamondReviveCount";
	public static string REVIVE_COUNT_KEY = "ReviveCount";


	/// <summary>
	/// Special-mark ids kept free of duplicates by UnlockSpecialMark; Load puts 11 here when no
	/// file exists or the file predates build code 3.
	/// </summary>
	List<int> _unlockSpecialMark = new List<int>();
	/// <summary>
	/// Level-group ids kept free of duplicates by UnlockLevel; Load puts 1 here when no save file
	/// exists.
	/// </summary>
	List<int> _unlockLevel = new List<int>();
	/// <summary>
	/// Glove configs owned by the player; only their ids reach the file, and Load turns them back
	/// into configs through GloveManager.
	/// </summary>
	List<GloveCfgInfo> _boughtGloves = new List<GloveCfgInfo>();
	List<VehicleInfo> _boughtVehicles = new List<VehicleInfo>();
	/// <summary>
	/// Save and Load assign every list entry to this field in turn, so it ends as the last group in
	/// list order, not the largest: for [1, 3, 2] it ends as 2, while GetLastUnlockLevel returns 3.
	/// </summary>
	public int curUnlockLevelGroup = 1;
	/// <summary>
	/// Follows the same last-in-list rule as curUnlockLevelGroup, over the special-mark list.
	/// </summary>
	public int curUnlockSpecialMark = 11;

	/// <summary>
	/// Holds no setup; the glove grant and file load happen only in the instance getter.
	/// </summary>
	public PlayerData()
	{
	}

	/// <summary>
	/// On first access the new object is given glove id 1 before Load runs. If save.dat exists,
	/// Load clears the glove list and refills it from the file, so glove 1 survives only if it was
	/// saved; with no file, glove 1 stays as the only glove. GloveManager.instance must already
	/// return a glove for id 1, because BuyGlove reads its id.
	/// </summary>
	public static PlayerData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PlayerData();
				_instance.BuyGlove(GloveManager.instance.GetGloveInfo(1));
				_instance.Load();
			}
			return _instance;
		}
	}


	/// <summary>
	/// Returns the config that was added, or null when a glove with the same id is already owned.
	/// Only the in-memory list changes; the glove reaches save.dat at the next Save, and
	/// curUseGlove is left as it was.
	/// </summary>
	public GloveCfgInfo BuyGlove(GloveCfgInfo gloveCfg)
	{
		if (GetBoughtGlove(gloveCfg.id) == null)
		{
			_boughtGloves.Add(gloveCfg);
			return gloveCfg;
		}
		return null;
	}

	/// <summary>
	/// Linear scan by id that returns the first match, or null when none is owned.
	/// </summary>
	public GloveCfgInfo GetBoughtGlove(int id)
	{
		for (int i = 0; i < _boughtGloves.Count; i++)
		{
			if (_boughtGloves[i].id == id)
			{
				return _boughtGloves[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Creates the vehicle from its config only when no vehicle with that id is owned, and returns
	/// null otherwise. Buying any id other than 1 sets the haveUpBikeAttribute flag in PlayerPrefs.
	/// Gold and diamond are not touched here, and the new vehicle is only added in memory until
	/// Save runs.
	/// </summary>
	public VehicleInfo Buy(VehicleCfgInfo vehicleCfg)
	{
		if (GetBoughtVehicle(vehicleCfg.id) == null)
		{
			VehicleInfo vehicleInfo = vehicleCfg.CreateVehicle();
			if (vehicleInfo.id != 1)
			{
				instance.haveUpBikeAttribute = true;
			}
			Dictionary<string, string> param = new Dictionary<string, string>();
			param["MotorId"] = vehicleInfo.id+"";
			param["CurLevel"] = GetLastUnlockLevel()+"";
			_boughtVehicles.Add(vehicleInfo);
			return vehicleInfo;
		}
		return null;
	}

	public VehicleInfo GetBoughtVehicle(int id)
	{
		for (int i = 0; i < _boughtVehicles.Count; i++)
		{
			if (_boughtVehicles[i].id == id)
			{
				return _boughtVehicles[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up the vehicle whose id is stored in curUseVehicle, which defaults to 1; it returns
	/// null if that id is not among the bought vehicles.
	/// </summary>
	public VehicleInfo curVehicle
	{
		get
		{
			return GetBoughtVehicle(curUseVehicle);
		}
	}

	/// <summary>
	/// The long tick count is stored with SetFloat and read back as a float cast to long, so the
	/// time read back is only as exact as a float can hold.
	/// </summary>
	public DateTime firstStartTime
	{
		get
		{
			if (PlayerPrefs.HasKey(FIRST_START_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(FIRST_START_TIME_KEY);
				return DateTime.FromFileTimeUtc((long)value);
			}
			// Before the setter has run, each read returns the current moment, so two reads can
			// give different times.
			return DateTime.UtcNow;
		}
		set
		{
			// The first call does the one-time setup of the timers and is ignored after that. The
			// special-package time is set 24, 36, 48 or 60 hours ahead: (0..3 + 2) * 12. The
			// free-coin times are set 25 and 1 hours back, beyond the float's rounding of the stored
			// ticks, so CanGetFreeCoin's checks pass straight away.
			if (!PlayerPrefs.HasKey(FIRST_START_TIME_KEY))
			{
				int hour = (UnityEngine.Random.Range(0, 4)+2) * 12;
				instance.specialPackageTime = DateTime.Now.AddHours(hour);
				instance.goldPackageTime = DateTime.Now;
				instance.freeCoinTime = DateTime.Now.AddHours(-25.0D);
				instance.freeCoinIntervalTime = DateTime.Now.AddHours(-1.0D);
				instance.luckyTaskTime = DateTime.UtcNow;
				// Both start keys get the same moment, so lastPlayDay starts at the first launch
				// and CalcContinueStartDay counts whole days from it.
				PlayerPrefs.SetFloat(FIRST_START_TIME_KEY, value.ToFileTimeUtc());
				PlayerPrefs.SetFloat(LAST_START_TIME_KEY, value.ToFileTimeUtc());
			}
		}
	}

	/// <summary>
	/// Day-resolution record of the last counted play day, kept in UTC ticks.
	/// </summary>
	public DateTime lastPlayDay
	{
		get
		{
			if (PlayerPrefs.HasKey(LAST_START_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(LAST_START_TIME_KEY);
				return DateTime.FromFileTimeUtc((long)value);
			}
			return DateTime.UtcNow;
		}
		set
		{
			// Only moves forward by at least a full day: with 10:00 stored, 09:00 the next day is
			// 23 hours later, Days is 0, and nothing is written. With no key, the getter returns
			// now, so the difference is about zero and the setter writes nothing until
			// firstStartTime's setter has created the key.
			int days = (value - lastPlayDay).Days;
			if (days > 0)
			{
				PlayerPrefs.SetFloat(LAST_START_TIME_KEY, value.ToFileTimeUtc());
			}
		}
	}

	/// <summary>
	/// Set at first start to 24 to 60 hours ahead; with no key, reads return the current local
	/// time.
	/// </summary>
	public DateTime specialPackageTime
	{
		get
		{
			// The value comes back as a UTC DateTime with no conversion to local time, unlike
			// freeCoinTime and freeCoinIntervalTime.
			if (PlayerPrefs.HasKey(SPECIAL_PACKAGE_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(SPECIAL_PACKAGE_TIME_KEY);
				return DateTime.FromFileTimeUtc((long)value);
			}
			return DateTime.Now;
		}
		set
		{
			PlayerPrefs.SetFloat(SPECIAL_PACKAGE_TIME_KEY, value.ToFileTimeUtc());
		}
	}

	/// <summary>
	/// Set to the UTC moment of first start; with no key, reads return the current UTC time.
	/// </summary>
	public DateTime luckyTaskTime
	{
		get
		{
			if (PlayerPrefs.HasKey(LUCKY_TASK_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(LUCKY_TASK_TIME_KEY);
				return DateTime.FromFileTimeUtc((long)value);
			}
			return DateTime.UtcNow;
		}
		set
		{
			PlayerPrefs.SetFloat(LUCKY_TASK_TIME_KEY, value.ToFileTimeUtc());
		}
	}

	/// <summary>
	/// True only when fewer than 5 free coins have been counted, at least 24 hours have passed
	/// since freeCoinTime, and freeCoinIntervalTime is already in the past. With neither time key
	/// stored, both getters return now, so the 24-hour check fails and the result is false. After
	/// first start, freeCoinTime is 25 hours back, which passes the 24-hour check.
	/// </summary>
	public bool CanGetFreeCoin()
	{
		if (totalFreeCoin < 5)
		{
			DateTime now = DateTime.Now;
			TimeSpan span = now - freeCoinTime;
			if (span.TotalHours >= 24)
			{
				span = now - freeCoinIntervalTime;
				if (span.TotalSeconds > 0)
					return true;
			}
		}
		return false;
	}

	public DateTime freeCoinTime
	{//下次时间
		get
		{
			if (PlayerPrefs.HasKey(FREE_COIN_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(FREE_COIN_TIME_KEY);
				// Read back as local time: CanGetFreeCoin compares it with DateTime.Now.
				return DateTime.FromFileTimeUtc((long)value).ToLocalTime();
			}
			return DateTime.Now;
		}
		set
		{
			PlayerPrefs.SetFloat(FREE_COIN_TIME_KEY, value.ToFileTimeUtc());
		}
	}

	public DateTime freeCoinIntervalTime
	{//间隔时间
		get
		{
			if (PlayerPrefs.HasKey(FREE_COIN_INTERVAL_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(FREE_COIN_INTERVAL_TIME_KEY);
				// Read back as local time: CanGetFreeCoin compares it with DateTime.Now.
				return DateTime.FromFileTimeUtc((long)value).ToLocalTime();
			}
			return DateTime.Now;
		}
		set
		{
			PlayerPrefs.SetFloat(FREE_COIN_INTERVAL_TIME_KEY, value.ToFileTimeUtc());
		}
	}

	/// <summary>
	/// Default 0; CanGetFreeCoin stops granting once this reaches 5, and nothing in this class
	/// raises it, so callers must increment it after each grant.
	/// </summary>
	public int totalFreeCoin
	{
		get
		{
			_totalFreeCoin = PlayerPrefs.HasKey(TOTAL_FREE_COIN_KEY) ? PlayerPrefs.GetInt(TOTAL_FREE_COIN_KEY) : 0;
			return _totalFreeCoin;
		}
		set
		{
			_totalFreeCoin = value;
			PlayerPrefs.SetInt(TOTAL_FREE_COIN_KEY, _totalFreeCoin);
		}
	}

	/// <summary>
	/// Compares now in UTC with lastPlayDay in whole days, where Days drops the remainder so 47
	/// hours counts as 1. Same day: nothing changes. Exactly one day: the streak rises, and going
	/// past 4 holds it at 4 and calls DeleteDailyKey(5); from 3 it goes to 4, then the next day
	/// stays 4. Two or more days: the streak resets to 0 and DeleteDailyKey(0) is called.
	/// lastPlayDay is updated first, and its setter accepts the new value because it computes the
	/// same day difference.
	/// </summary>
	public void CalcContinueStartDay()
	{
		DateTime now = DateTime.UtcNow;
		int days = (now - lastPlayDay).Days;
		if (days > 0)
		{
			lastPlayDay = now;
			if (days == 1)
			{
				// if continue
				continueStartDay++;
				if (continueStartDay > 4)
				{
					continueStartDay = 4;
					DailyPrizeManager.instance.DeleteDailyKey(5);
				}
			}
			else
			{
				// if lose continue
				continueStartDay = 0;
				DailyPrizeManager.instance.DeleteDailyKey(0);
			}
		}
	}

	/// <summary>
	/// Default 0; CalcContinueStartDay keeps it within 0 to 4, but the setter itself stores any
	/// value.
	/// </summary>
	public int continueStartDay
	{
		get
		{
			return PlayerPrefs.HasKey(CONTINUE_START_DAY) ? PlayerPrefs.GetInt(CONTINUE_START_DAY) : 0;
		}
		set
		{
			PlayerPrefs.SetInt(CONTINUE_START_DAY, value);
		}
	}

	/// <summary>
	/// Id of the selected vehicle, default 1; curVehicle resolves it against the bought list.
	/// </summary>
	public int curUseVehicle
	{
		get
		{
			return PlayerPrefs.HasKey(USE_VEHICLE_KEY) ? PlayerPrefs.GetInt(USE_VEHICLE_KEY) : 1;
		}
		set
		{
			PlayerPrefs.SetInt(USE_VEHICLE_KEY, value);
		}
	}

	/// <summary>
	/// Id of the selected glove, default 1, the same id the instance getter grants.
	/// </summary>
	public int curUseGlove
	{
		get
		{
			return PlayerPrefs.HasKey(USE_GLOVE_KEY) ? PlayerPrefs.GetInt(USE_GLOVE_KEY) : 1;
		}
		set
		{
			PlayerPrefs.SetInt(USE_GLOVE_KEY, value);
		}
	}

	/// <summary>
	/// Default 111 when the key is missing.
	/// </summary>
	public int lastSpecialLevel
	{
		get
		{
			return PlayerPrefs.HasKey(LAST_SPECIAL_LEVEL) ? PlayerPrefs.GetInt(LAST_SPECIAL_LEVEL) : 111;
		}
		set
		{
			PlayerPrefs.SetInt(LAST_SPECIAL_LEVEL, value);
		}
	}

	/// <summary>
	/// Default 101 when the key is missing.
	/// </summary>
	public int lastMultiPlayerLevel
	{
		get
		{
			return PlayerPrefs.HasKey(LAST_MULTIPLAYER_LEVEL) ? PlayerPrefs.GetInt(LAST_MULTIPLAYER_LEVEL) : 101;
		}
		set
		{
			PlayerPrefs.SetInt(LAST_MULTIPLAYER_LEVEL, value);
		}
	}

	/// <summary>
	/// A player with no stored key reads 1000 until the first write. The setter stores any value,
	/// negative included, so callers must check the balance before subtracting, and it notifies
	/// onChangeGold only after the write.
	/// </summary>
	public int gold
	{
		get
		{	
			_gold = PlayerPrefs.HasKey(GOLD_KEY) ? PlayerPrefs.GetInt(GOLD_KEY) : 1000;
			return _gold;
		}
		set
		{
			_gold = value;
			PlayerPrefs.SetInt(GOLD_KEY, _gold);
			if (onChangeGold != null)
			{
				onChangeGold(_gold);
			}
		}
	}

	/// <summary>
	/// Default 0; like gold, the setter stores any value and calls onChangeDiamond afterwards.
	/// </summary>
	public int diamond
	{
		get
		{
			_diamond = PlayerPrefs.HasKey(DIAMOND_KEY) ? PlayerPrefs.GetInt(DIAMOND_KEY) : 0;
			return _diamond;
		}
		set
		{
			_diamond = value;
			PlayerPrefs.SetInt(DIAMOND_KEY, _diamond);
			if (onChangeDiamond != null)
			{
				onChangeDiamond(_diamond);
			}
		}
	}

	public int lastLevelType
	{
		get
		{
			_lastLevelType = PlayerPrefs.HasKey(LAST_LEVEL_TYPE_KEY) ? PlayerPrefs.GetInt(LAST_LEVEL_TYPE_KEY) : 0;
			return _lastLevelType;
		}
		set
		{
			_lastLevelType = value;
			PlayerPrefs.SetInt(LAST_LEVEL_TYPE_KEY, _lastLevelType);
		}
	}

	/// <summary>
	/// Written by Save and read by Load to decide the file layout, so PlayerPrefs and save.dat must
	/// come from the same save for Load to parse correctly.
	/// </summary>
	public int saveBuildCode
	{
		get
		{
			_saveBuildCode = PlayerPrefs.HasKey(SAVE_BUILD_CODE_KEY) ? PlayerPrefs.GetInt(SAVE_BUILD_CODE_KEY) : 0;
			return _saveBuildCode;
		}
		set
		{
			_saveBuildCode = value;
			PlayerPrefs.SetInt(SAVE_BUILD_CODE_KEY, _saveBuildCode);
		}
	}

	public int luckyMotorId
	{
		get
		{
			_luckyMotorId = PlayerPrefs.HasKey(LUCKY_MOTORID_KEY) ? PlayerPrefs.GetInt(LUCKY_MOTORID_KEY) : 0;
			return _luckyMotorId;
		}
		set
		{
			_luckyMotorId = value;
			PlayerPrefs.SetInt(LUCKY_MOTORID_KEY, _luckyMotorId);
		}
	}

	public int luckyLevelId
	{
		get
		{
			_luckyLevelId = PlayerPrefs.HasKey(LUCKY_LEVELID_KEY) ? PlayerPrefs.GetInt(LUCKY_LEVELID_KEY) : 0;
			return _luckyLevelId;
		}
		set
		{
			_luckyLevelId = value;
			PlayerPrefs.SetInt(LUCKY_LEVELID_KEY, _luckyLevelId);
		}
	}

	/// <summary>
	/// Default 1 rather than 0 when the key is missing.
	/// </summary>
	public int luckyMultiple
	{
		get
		{
			_luckyMultiple = PlayerPrefs.HasKey(LUCKY_MULTIPLE_KEY) ? PlayerPrefs.GetInt(LUCKY_MULTIPLE_KEY) : 1;
			return _luckyMultiple;
		}
		set
		{
			_luckyMultiple = value;
			PlayerPrefs.SetInt(LUCKY_MULTIPLE_KEY, _luckyMultiple);
		}
	}

	public int addMotorLife
	{
		get
		{
			_addMotorLife = PlayerPrefs.HasKey(ADD_MOTOR_LIFE_KEY) ? PlayerPrefs.GetInt(ADD_MOTOR_LIFE_KEY) : 0;
			return _addMotorLife;
		}
		set
		{
			_addMotorLife = value;
			PlayerPrefs.SetInt(ADD_MOTOR_LIFE_KEY, _addMotorLife);
		}
	}

	public int unlockMotorKey
	{
		get
		{
			_unlockMotorKey = PlayerPrefs.HasKey(UNLOCK_MOTOR_KEY_KEY) ? PlayerPrefs.GetInt(UNLOCK_MOTOR_KEY_KEY) : 0;
			return _unlockMotorKey;
		}
		set
		{
			_unlockMotorKey = value;
			PlayerPrefs.SetInt(UNLOCK_MOTOR_KEY_KEY, _unlockMotorKey);
		}
	}

	/// <summary>
	/// Default 10 rather than 0 when the key is missing.
	/// </summary>
	public int totalGold
	{
		get
		{
			_totalGold = PlayerPrefs.HasKey(TOTAL_GOLD_KEY) ? PlayerPrefs.GetInt(TOTAL_GOLD_KEY) : 10;
			return _totalGold;
		}
		set
		{
			_totalGold = value;
			PlayerPrefs.SetInt(TOTAL_GOLD_KEY, _totalGold);
		}
	}

	public int totalDiamond
	{
		get
		{
			_totalDiamond = PlayerPrefs.HasKey(TOTAL_DIAMOND_KEY) ? PlayerPrefs.GetInt(TOTAL_DIAMOND_KEY) : 0;
			return _totalDiamond;
		}
		set
		{
			_totalDiamond = value;
			PlayerPrefs.SetInt(TOTAL_DIAMOND_KEY, _totalDiamond);
		}
	}

	public int totalGamePlayed
	{
		get
		{
			_totalGamePlayed = PlayerPrefs.HasKey(TOTAL_GAME_PLAYED_KEY) ? PlayerPrefs.GetInt(TOTAL_GAME_PLAYED_KEY) : 0;
			return _totalGamePlayed;
		}
		set
		{
			_totalGamePlayed = value;
			PlayerPrefs.SetInt(TOTAL_GAME_PLAYED_KEY, _totalGamePlayed);
		}
	}

	public int totalCancelPayKey
	{
		get
		{
			_totalCancelPayKey = PlayerPrefs.HasKey(TOTAL_CANCEL_PAY_KEY) ? PlayerPrefs.GetInt(TOTAL_CANCEL_PAY_KEY) : 0;
			return _totalCancelPayKey;
		}
		set
		{
			_totalCancelPayKey = value;
			PlayerPrefs.SetInt(TOTAL_CANCEL_PAY_KEY, _totalCancelPayKey);
		}
	}

	public int totalOpenPayKey
	{
		get
		{
			_totalOpenPayKey = PlayerPrefs.HasKey(TOTAL_OPEN_PAY_KEY) ? PlayerPrefs.GetInt(TOTAL_OPEN_PAY_KEY) : 0;
			return _totalOpenPayKey;
		}
		set
		{
			_totalOpenPayKey = value;
			PlayerPrefs.SetInt(TOTAL_OPEN_PAY_KEY,_totalOpenPayKey);
		}
	}

	/// <summary>
	/// Flags of this form read false when their key is missing and true only when the stored int is
	/// exactly 1.
	/// </summary>
	public bool haveSpecialPackage
	{
		get
		{
			return PlayerPrefs.HasKey(HAVE_SPECIAL_PACKAGE_KEY) && PlayerPrefs.GetInt(HAVE_SPECIAL_PACKAGE_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(HAVE_SPECIAL_PACKAGE_KEY, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Flags of this form read true when their key is missing, and false only once a value other
	/// than 1 has been stored.
	/// </summary>
	public bool firstLuckyTask
	{
		get
		{
			return !PlayerPrefs.HasKey(FIRST_LUCKY_TASK_KEY) || PlayerPrefs.GetInt(FIRST_LUCKY_TASK_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(FIRST_LUCKY_TASK_KEY, value ? 1 : 0);
		}
	}

	public bool showSpecialPackage
	{
		get
		{
			return PlayerPrefs.HasKey(SHOW_SPECIAL_PACKAGE_KEY) && PlayerPrefs.GetInt(SHOW_SPECIAL_PACKAGE_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(SHOW_SPECIAL_PACKAGE_KEY, value ? 1 : 0);
		}
	}

	public bool showRecommendPackage
	{
		get
		{
			return PlayerPrefs.HasKey(SHOW_RECOMMEND_PACKAGE_KEY) && PlayerPrefs.GetInt(SHOW_RECOMMEND_PACKAGE_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(SHOW_RECOMMEND_PACKAGE_KEY, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Float totals follow the same read-on-get, write-on-set pattern, defaulting to 0.
	/// </summary>
	public float totalConsume
	{
		get
		{
			_totalConsume = PlayerPrefs.HasKey(TOTAL_CONSUME_KEY) ? PlayerPrefs.GetFloat(TOTAL_CONSUME_KEY) : 0;
			return _totalConsume;
		}
		set
		{
			_totalConsume = value;
			PlayerPrefs.SetFloat(TOTAL_CONSUME_KEY, _totalConsume);
		}
	}

	public float totalDistance
	{
		get
		{
			_totalDistance = PlayerPrefs.HasKey(TOTAL_DISTANCE_KEY) ? PlayerPrefs.GetFloat(TOTAL_DISTANCE_KEY) : 0;
			return _totalDistance;
		}
		set
		{
			_totalDistance = value;
			PlayerPrefs.SetFloat(TOTAL_DISTANCE_KEY, _totalDistance);
		}
	}

	public int totalTime
	{
		get
		{
			_totalTime = PlayerPrefs.HasKey(TOTAL_TIME_KEY) ? PlayerPrefs.GetInt(TOTAL_TIME_KEY) : 0;
			return _totalTime;
		}
		set
		{
			_totalTime = value;
			PlayerPrefs.SetInt(TOTAL_TIME_KEY,_totalTime);
		}
	}

	public int maxSpeed
	{
		get
		{
			_maxSpeed = PlayerPrefs.HasKey(MAX_SPEED_KEY) ? PlayerPrefs.GetInt(MAX_SPEED_KEY) : 0;
			return _maxSpeed;
		}
		set
		{
			_maxSpeed = value;
			PlayerPrefs.SetInt(MAX_SPEED_KEY, _maxSpeed);
		}
	}

	public int totalOvertake
	{
		get
		{
			_totalOvertake = PlayerPrefs.HasKey(TOTAL_OVERTAKE_KEY) ? PlayerPrefs.GetInt(TOTAL_OVERTAKE_KEY) : 0;
			return _totalOvertake;
		}
		set
		{
			_totalOvertake = value;
			PlayerPrefs.SetInt(TOTAL_OVERTAKE_KEY, _totalOvertake);
		}
	}

	public int totalCrash
	{
		get
		{
			_totalCrash = PlayerPrefs.HasKey(TOTAL_CRASH_KEY) ? PlayerPrefs.GetInt(TOTAL_CRASH_KEY) : 0;
			return _totalCrash;
		}
		set
		{
			_totalCrash = value;
			PlayerPrefs.SetInt(TOTAL_CRASH_KEY, _totalCrash);
		}
	}


	public int totalContinues
	{
		get
		{
			_totalContinues = PlayerPrefs.HasKey(TOTAL_CONTINUES_KEY) ? PlayerPrefs.GetInt(TOTAL_CONTINUES_KEY) : 0;
			return _totalContinues;
		}
		set
		{
			_totalContinues = value;
			PlayerPrefs.SetInt(TOTAL_CONTINUES_KEY, _totalContinues);
		}
	}

	public int playerExp
	{
		get
		{
			_playerExp = PlayerPrefs.HasKey(PLAYER_EXP_KEY) ? PlayerPrefs.GetInt(PLAYER_EXP_KEY) : 0;
			return _playerExp;
		}
		set
		{
			_playerExp = value;
			PlayerPrefs.SetInt(PLAYER_EXP_KEY, _playerExp);
		}
	}

	/// <summary>
	/// Reads as an empty string until a name has been stored.
	/// </summary>
	public string playerName
	{
		get
		{
			_playerName = PlayerPrefs.HasKey(PLAYER_NAME_KEY) ? PlayerPrefs.GetString(PLAYER_NAME_KEY) : string.Empty;
			return _playerName;
		}
		set
		{
			_playerName = value;
			PlayerPrefs.SetString(PLAYER_NAME_KEY, _playerName);
		}
	}

	/// <summary>
	/// Default 1; the setter writes first and then calls onChangeCurLevel with the new level.
	/// </summary>
	public int curLevel
	{
		get
		{
			_curLevel = PlayerPrefs.HasKey(CUR_LEVEL_KEY) ? PlayerPrefs.GetInt(CUR_LEVEL_KEY) : 1;
			return _curLevel;
		}
		set
		{
			_curLevel = value;
			PlayerPrefs.SetInt(CUR_LEVEL_KEY, _curLevel);
			if (onChangeCurLevel != null)
			{
				onChangeCurLevel(_curLevel);
			}
		}
	}

	/// <summary>
	/// Defaults to true when the key is missing, and stores true as 1 and false as 0.
	/// </summary>
	public bool showUIdiff
	{
		get
		{
			_showUIdiff = !PlayerPrefs.HasKey(SHOW_UIDIFF) || PlayerPrefs.GetInt(SHOW_UIDIFF) == 1;
			return _showUIdiff;
		}
		set
		{
			_showUIdiff = value;
			PlayerPrefs.SetInt(SHOW_UIDIFF, _showUIdiff ? 1 : 0);
		}
	}

	public float bestDistance
	{
		get
		{
			_bestDistance = PlayerPrefs.HasKey(BEST_DISTANCE_KEY) ? PlayerPrefs.GetFloat(BEST_DISTANCE_KEY) : 0;
			return _bestDistance;
		}
		set
		{
			_bestDistance = value;
			PlayerPrefs.SetFloat(BEST_DISTANCE_KEY, _bestDistance);
		}
	}

	public float timetrialBestDistance
	{
		get
		{
			_timetrialBestDistance = PlayerPrefs.HasKey(TIMETRIAL_BEST_DISTANCE_KEY) ? PlayerPrefs.GetFloat(TIMETRIAL_BEST_DISTANCE_KEY) : 0;
			return _timetrialBestDistance;
		}
		set
		{
			_timetrialBestDistance = value;
			PlayerPrefs.SetFloat(TIMETRIAL_BEST_DISTANCE_KEY, _timetrialBestDistance);
		}
	}

	public bool newBie
	{
		get
		{
			return !PlayerPrefs.HasKey(NEW_BIE_KEY) || PlayerPrefs.GetInt(NEW_BIE_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(NEW_BIE_KEY, value ? 1 : 0);
		}
	}

	public bool newBieBuyMotor
	{
		get
		{
			return PlayerPrefs.HasKey(NEW_BIE_BUY_MOTOR_KEY) && PlayerPrefs.GetInt(NEW_BIE_BUY_MOTOR_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(NEW_BIE_BUY_MOTOR_KEY, value ? 1 : 0);
		}
	}

	public bool noAds
	{
		get
		{
			return PlayerPrefs.HasKey(NO_ADS_KEY) && PlayerPrefs.GetInt(NO_ADS_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(NO_ADS_KEY, value ? 1 : 0);
		}
	}

	public bool firstShowSpecialIapKey
	{
		get
		{
			return !PlayerPrefs.HasKey(FIRST_SHOW_SPECIALIAP_KEY) || PlayerPrefs.GetInt(FIRST_SHOW_SPECIALIAP_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(FIRST_SHOW_SPECIALIAP_KEY, value ? 1 : 0);
		}
	}


	public bool showSpecialIapIcon
	{
		get
		{
			return PlayerPrefs.HasKey(SHOW_SPECIALIAP_ICON_KEY) && PlayerPrefs.GetInt(SHOW_SPECIALIAP_ICON_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(SHOW_SPECIALIAP_ICON_KEY, value ? 1 : 0);
		}
	}


	public bool canBuyGold
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_BUY_GOLD_KEY) || PlayerPrefs.GetInt(CAN_BUY_GOLD_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_BUY_GOLD_KEY, value ? 1 : 0);
		}
	}

	public bool canBuyGold11
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_BUY_GOLD_11_KEY) || PlayerPrefs.GetInt(CAN_BUY_GOLD_11_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_BUY_GOLD_11_KEY, value ? 1 : 0);
		}
	}

	public bool canBuyGold12
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_BUY_GOLD_12_KEY) || PlayerPrefs.GetInt(CAN_BUY_GOLD_12_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_BUY_GOLD_12_KEY, value ? 1 : 0);
		}
	}

	public bool canBuyDiamond
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_BUY_DIAMOND_KEY) || PlayerPrefs.GetInt(CAN_BUY_DIAMOND_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_BUY_DIAMOND_KEY, value ? 1 : 0);
		}
	}

	public bool canBuyDiamond14
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_BUY_DIAMOND_14_KEY) || PlayerPrefs.GetInt(CAN_BUY_DIAMOND_14_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_BUY_DIAMOND_14_KEY, value ? 1 : 0);
		}
	}

	public bool canBuyDiamond15
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_BUY_DIAMOND_15_KEY) || PlayerPrefs.GetInt(CAN_BUY_DIAMOND_15_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_BUY_DIAMOND_15_KEY, value ? 1 : 0);
		}
	}

	public bool noviceIap
	{
		get
		{
			return !PlayerPrefs.HasKey(NOVICE_IAP_KEY) || PlayerPrefs.GetInt(NOVICE_IAP_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(NOVICE_IAP_KEY, value ? 1 : 0);
		}
	}

	public bool goldPackageIap
	{
		get
		{
			return PlayerPrefs.HasKey(GOLD_PACKAGE_Iap_KEY) && PlayerPrefs.GetInt(GOLD_PACKAGE_Iap_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(GOLD_PACKAGE_Iap_KEY, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Set to the first-start moment by firstStartTime's setter; with no key, reads return the
	/// current local time.
	/// </summary>
	public DateTime goldPackageTime
	{
		get
		{
			if (PlayerPrefs.HasKey(Gold_PACKAGE_TIME_KEY))
			{
				float value = PlayerPrefs.GetFloat(Gold_PACKAGE_TIME_KEY);
				return DateTime.FromFileTimeUtc((long)value);
			}
			return DateTime.Now;
		}
		set
		{
			PlayerPrefs.SetFloat(Gold_PACKAGE_TIME_KEY, value.ToFileTimeUtc());
		}
	}

	/// <summary>
	/// This and the other plain fields below are not written to PlayerPrefs or save.dat, so they
	/// start at their initial values each time the instance is created.
	/// </summary>
	public bool onLuckyTask;

	public bool guideToUpAttribute;

	public bool guideLuckyToMain;

	public bool firstOnLevelFailed
	{
		get
		{
			return PlayerPrefs.HasKey(FIRSTONLEVELFAILEDKEY) && PlayerPrefs.GetInt(FIRSTONLEVELFAILEDKEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(FIRSTONLEVELFAILEDKEY, value ? 1 : 0);
		}
	}

	/// <summary>
	/// In-memory counters that start at 0 on each run.
	/// </summary>
	public int totalLevelFailedCount;
	public int curFailedLevelGroup;

	public bool haveBuyDoubleCoin
	{
		get
		{
			return PlayerPrefs.HasKey(HAVEBUYDOUBLECOINKEY) && PlayerPrefs.GetInt(HAVEBUYDOUBLECOINKEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(HAVEBUYDOUBLECOINKEY, value ? 1 : 0);
		}
	}

	public bool haveUpBikeAttribute
	{
		get
		{
			return PlayerPrefs.HasKey(HAVEUPBIKEATTRIBUTE) && PlayerPrefs.GetInt(HAVEUPBIKEATTRIBUTE) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(HAVEUPBIKEATTRIBUTE, value ? 1 : 0);
		}
	}

	public bool guideOverTake
	{
		get
		{
			return PlayerPrefs.HasKey(GUIDEOVERTAKE) && PlayerPrefs.GetInt(GUIDEOVERTAKE) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(GUIDEOVERTAKE, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Default 0; the setter stores any value.
	/// </summary>
	public int continuousPassLevelCount
	{
		get
		{
			return PlayerPrefs.HasKey(CONTINUOUS_PASS_LEVEL_KEY) ? PlayerPrefs.GetInt(CONTINUOUS_PASS_LEVEL_KEY) : 0;
		}
		set
		{
			PlayerPrefs.SetInt(CONTINUOUS_PASS_LEVEL_KEY, value);
		}
	}

	public bool canRate
	{
		get
		{
			return !PlayerPrefs.HasKey(CAN_RATE_KEY) || PlayerPrefs.GetInt(CAN_RATE_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(CAN_RATE_KEY, value ? 1 : 0);
		}
	}

	public int comboWinCount
	{
		get
		{
			return PlayerPrefs.HasKey(COMBO_WIN_COUNT_KEY) ? PlayerPrefs.GetInt(COMBO_WIN_COUNT_KEY) : 0;
		}
		set
		{
			PlayerPrefs.SetInt(COMBO_WIN_COUNT_KEY, value);
		}
	}
	/// <summary>
	/// Presence of the key is the flag: assigning any value, false included, writes 1, so after the
	/// first assignment this reads true and cannot be cleared through this property.
	/// </summary>
	public bool firstInterst
	{
		get
		{
			return PlayerPrefs.HasKey (FIRST_INTERSTITIAL_KEY);
		}
		set
		{
			PlayerPrefs.SetInt (FIRST_INTERSTITIAL_KEY, 1);
		}
	}
	/// <summary>
	/// Works like firstInterst: any assignment makes the key present and the flag true from then
	/// on.
	/// </summary>
	public bool trackLevelFirst
	{
		get
		{
			return PlayerPrefs.HasKey (TRACK_LEVEL_FIRST_KEY);
		}
		set
		{
			PlayerPrefs.SetInt (TRACK_LEVEL_FIRST_KEY, 1);
		}
	}
	/// <summary>
	/// Same presence-only rule as trackLevelFirst, with its own key.
	/// </summary>
	public bool trackLevelTwice
	{
		get
		{
			return PlayerPrefs.HasKey (TRACK_LEVEL_TWICE_KEY);
		}
		set
		{
			PlayerPrefs.SetInt (TRACK_LEVEL_TWICE_KEY, 1);
		}
	}
	/// <summary>
	/// Auto-properties held only in memory; both start at 0 for each new instance.
	/// </summary>
	public int diamondReviveCount{ get; set; }
	public int reviveCount{ get; set; }

	public bool hudIsBuyingDiamond;
	public bool skipBuyingDiamond;


	/// <summary>
	/// Ignores a mark that is already unlocked; otherwise adds it and calls Save at once, which
	/// rewrites the whole file, bought vehicles and gloves included.
	/// </summary>
	public void UnlockSpecialMark(int mark)
	{
		if (_unlockSpecialMark.Contains(mark))
		{
			return;
		}
		_unlockSpecialMark.Add(mark);
		Save();
	}

	public bool IsUnlockSpecialMark(int mark)
	{
		return _unlockSpecialMark.Contains(mark);
	}

	/// <summary>
	/// Ignores a group that is already unlocked; otherwise adds it and saves the whole file
	/// straight away.
	/// </summary>
	public void UnlockLevel(int groupId)
	{
		if (_unlockLevel.Contains(groupId))
		{
			return;
		}
		_unlockLevel.Add(groupId);
		Save();
	}

	public bool IsUnlock(int groupId)
	{
		return _unlockLevel.Contains(groupId);
	}

	/// <summary>
	/// Returns the largest unlocked group id, never below 1: [1, 4, 2] gives 4, and an empty list
	/// gives 1.
	/// </summary>
	public int GetLastUnlockLevel()
	{
		int level = 1;
		foreach (int i in _unlockLevel)
		{
			if (i > level)
			{
				level = i;
			}
		}
		return level;
	}

	/// <summary>
	/// The key is the prefix plus the id, so id 7 uses Succ_IapID_7. The first call stores 1, later
	/// calls add 1, and the new count is read back and returned.
	/// </summary>
	public int ADDPaySuccessCountWithIapID(int iapID)
	{
		string key = PAYSUCCESS+iapID;
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key)+1);
		}else{
			PlayerPrefs.SetInt(key, 1);
		}
		return PlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// Same counter pattern over keys built from the Fail_IapID_ prefix.
	/// </summary>
	public int ADDPayFailedCountWithIapID(int iapID)
	{
		string key = PAYFAIL+iapID;
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key)+1);
		}else{
			PlayerPrefs.SetInt(key, 1);
		}
		return PlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// Same counter pattern over keys built from the System_Open_PackageID_ prefix.
	/// </summary>
	public int ADDSystemOpenPackageCountWithID(int iapID)
	{
		string key = SYSTEMOPENPACKAGE+iapID;
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key)+1);
		}else{
			PlayerPrefs.SetInt(key, 1);
		}
		return PlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// Same counter pattern over keys built from the Player_Open_PackageID_ prefix.
	/// </summary>
	public int ADDPlayerOpenPackageCountWithID(int iapID)
	{
		string key = PLAYEROPENPACKAGE+iapID;
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key)+1);
		}else{
			PlayerPrefs.SetInt(key, 1);
		}
		return PlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// Same counter pattern over keys built from the Player_Close_PackageID_ prefix.
	/// </summary>
	public int ADDPlayerClosePackageCountWithID(int iapID)
	{
		string key = PLAYERCLOSEPACKAGE+iapID;
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key)+1);
		}else{
			PlayerPrefs.SetInt(key, 1);
		}
		return PlayerPrefs.GetInt(key);
	}

	//payment success flag
	public const string PAYSUCCESS = "Succ_IapID_";

	//payment failed flag
	public const string PAYFAIL = "Fail_IapID_";

	//package uk dialog flag
	public const string SYSTEMOPENPACKAGE = "System_Open_PackageID_";

	//drop point flag
	public const string PLAYEROPENPACKAGE = "Player_Open_PackageID_";

	//package uk dialog close flag
	public const string PLAYERCLOSEPACKAGE = "Player_Close_PackageID_";

	/// <summary>
	/// Stamps BUILD_CODE first, then writes four blocks, each an Int32 count followed by its
	/// entries: level groups, vehicles through VehicleInfo.Save, glove ids, and special marks. Load
	/// reads the blocks in this exact order, so any new block must be appended in both methods
	/// together with a new build code.
	/// </summary>
	public void Save()
	{
		saveBuildCode = BUILD_CODE;
		string filePath = Application.persistentDataPath + "/save.dat";
		FileStream file = new FileStream(filePath, FileMode.OpenOrCreate);
		BinaryWriter buffer = new BinaryWriter(file);
		buffer.Write(_unlockLevel.Count);
		for (int i = 0; i < _unlockLevel.Count; i++)
		{
			curUnlockLevelGroup = _unlockLevel[i];
			buffer.Write(_unlockLevel[i]);
		}
		buffer.Write(_boughtVehicles.Count);
		for (int i = 0; i < _boughtVehicles.Count; i++)
		{
			_boughtVehicles[i].Save(buffer);
		}
		buffer.Write(_boughtGloves.Count);
		for (int i = 0; i < _boughtGloves.Count; i++)
		{
			buffer.Write(_boughtGloves[i].id);
		}
		buffer.Write(_unlockSpecialMark.Count);
		for (int i = 0; i < _unlockSpecialMark.Count; i++)
		{
			curUnlockSpecialMark = _unlockSpecialMark[i];
			buffer.Write(_unlockSpecialMark[i]);
		}
		
		// Flushing and closing the FileStream pushes the written bytes to disk before the method
		// returns.
		file.Flush();
		file.Close();
	}

	/// <summary>
	/// When save.dat exists, all four lists are cleared and refilled in Save's order. The
	/// special-mark block is read only when saveBuildCode is 3 or more; otherwise mark 11 is added.
	/// When there is no file, only the defaults are added: level group 1 and mark 11, with gloves
	/// left as the instance getter set them and no vehicles.
	/// </summary>
	public void Load()
	{
		string filePath = Application.persistentDataPath + "/save.dat";
		if (File.Exists(filePath))
		{
			_unlockLevel.Clear();
			_unlockSpecialMark.Clear();
			_boughtVehicles.Clear();
			_boughtGloves.Clear();
			FileStream file = new FileStream(filePath, FileMode.OpenOrCreate);
			BinaryReader buffer = new BinaryReader(file);
			int count = buffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				curUnlockLevelGroup = buffer.ReadInt32();
				_unlockLevel.Add(curUnlockLevelGroup);
			}
			count = buffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				_boughtVehicles.Add(VehicleInfo.Load(buffer));
			}
			count = buffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int id = buffer.ReadInt32();
				// Gloves are rebuilt from their ids through GloveManager, so the glove configs
				// must be loaded before the first instance access.
				_boughtGloves.Add(GloveManager.instance.GetGloveInfo(id));
			}
			if (saveBuildCode >= 3)
			{
				count = buffer.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					curUnlockSpecialMark = buffer.ReadInt32();
					_unlockSpecialMark.Add(curUnlockSpecialMark);
				}
			}
			else
			{
				_unlockSpecialMark.Add(11);
			}
			file.Close();
			return;
		}
		else
		{
			_unlockLevel.Add(1);
			_unlockSpecialMark.Add(11);
		}
	}

	/// <summary>
	/// Runtime scene reference, never saved.
	/// </summary>
	public GameObject curPreviewMotor;

	/// <summary>
	/// This and the following flags are in-memory state for the current session only; nothing here
	/// saves them.
	/// </summary>
	public bool UseFreeBike;

	public bool BuyFreeBike;

	public bool enterGame;

	public bool startLevel;

	public bool isRecommendBuy;

	public bool isGoldPackageBuy;

	public bool showNovicePackage = false;

	public bool showgoldPackage = false;

	public bool garageIapGetKey = false;

	public bool lvModelIapGetkey = false;

	public bool multiplayerGetkey = false;

	public bool garageBuyGloveKey = false;

	/// <summary>
	/// Glove id kept for the current session only, alongside garageBuyGloveKey.
	/// </summary>
	public int garageBuyGloveId;

	public bool hudShowNative = false;


	public bool enterGarage;

	public bool buyBike;

	public bool garageBuyNovicePackage;

}
