/*
 * Settles a finished level. It turns distance, overtakes, high-speed time and opposite-lane time
 * into gold, adds mission gold and diamonds, updates the player's stats, progress and failure
 * streaks, and pays the reward. Multiplayer results go to MultiSettlement, and nothing else in the
 * settlement runs for them. Show pays most rewards at once. ShowCoinEffect runs two seconds later
 * and tops up what lucky-task or double-coin multipliers add. Most popups are queued as coroutines
 * that wait three seconds. The pop_other flag stops the rate prompt, the double-reward offer and
 * the promotion pack from stacking on another popup. totalGold, tempGold, jinbijiacheng,
 * missionDiamond and doubleRewardsOffered are shared between Show, the coroutines and the window
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UISettlement : MonoBehaviour {
	public Text txtScore;
	public Text txtDistance;
	public Text txtDisGold;
	
	public Text txtOvertake;
	public Text txtOverGold;
	
	public Text txtHighSpeed;
	public Text txtHighGold;

	public Text txtOpposite;
	public Text txtOppoGold;

	public Text txtMission;
	public Text txtMissionGold;

	public Text txtTotalGold;
	public Text txtTotalDiamond;
    public Text txt_reward;

    public Text txtLevelupGold;
	public Text txtLevelupDiamond;
	public Text txtLevelupLevel;

	public Text txtSkipcash;

	public GameObject multiContent;

    public GameObject guideUpMoveObj;
    public GameObject guideUpObj;
    public GameObject guideTryMoveObj;
    public GameObject guideTryObj;
    public GameObject guideTryMark;
    public GameObject guideBuyMoveObj;
    public GameObject guideBuyObj;

    public GameObject distanceInfoGO;
	public GameObject btnGarage;
	public GameObject winCup;
	public GameObject txtFailTip;
	public GameObject reddot;
	public GameObject btnEffect;
	public GameObject contentPanel;
	public GameObject totaldiamondObj;
    public GameObject doubleCoinObj;

    public Transform gameoverImg;
	public Transform nextWin;
	public Transform restartFail;

	public UITweener bottomButtons;

	public UITweener levelupPanel;
	public UITweener guideLuckyPanel;
	public UITweener skipPanel;

	public UITweener disTweener;
	public UITweener overtakeTweener;
	public UITweener hightspeedTweener;
	public UITweener oppositeTweener;
	public UITweener missionTweener;
	public UITweener totalTweener;
	public UIScaler newRecord;

	public UIBackground background;
	Animation overAnimation;

	/// <summary>
	/// Per-stat gold rates, filled in Start from the first four entries of the gold settlement
	/// list, in the order distance, overtake, high speed, opposite direction. They stay 0 until
	/// Start runs, and every stat gold computed before then comes out 0.
	/// </summary>
	private float distance_coefficient = 0;
	private float overtake_coefficient = 0;
	private float highSpeed_coefficient = 0;
	private float oppositeDirection_coefficient = 0;

	/// <summary>
	/// Gold being settled. Show sets it, and the time-of-day, lucky, double-coin and video
	/// multipliers scale it in place afterwards.
	/// </summary>
	public int totalGold;
    /// <summary>
    /// Copy of totalGold taken before any multiplier is applied. HaveDoubleCoin compares against
    /// it, and ShowDoubleCoin counts up from it.
    /// </summary>
    public int tempGold;

    /// <summary>
    /// Show adds the level's cashFirst here on a first clear, and nothing in this class resets it,
    /// so repeated Show calls on one instance accumulate.
    /// </summary>
    public int missionDiamond;

    /// <summary>
    /// Product of every gold multiplier applied so far, shown in txt_reward as "×" plus the value.
    /// For example, night 1.2 followed by a bought double coin gives 2.4.
    /// </summary>
    public float jinbijiacheng = 1;

    /// <summary>
    /// Set when the double-reward window is offered. ShowCoinEffect then skips its top-up, because
    /// the window's callbacks pay the whole amount.
    /// </summary>
    private bool doubleRewardsOffered;

    /// <summary>
    /// Indexes 0 to 3 directly, so the settlement list needs at least four entries or this throws.
    /// </summary>
    void Start()
	{
		distance_coefficient = GoldSettlementManager.instance._goldSettlementInfoList [0].coefficient;
		overtake_coefficient = GoldSettlementManager.instance._goldSettlementInfoList [1].coefficient;
		highSpeed_coefficient = GoldSettlementManager.instance._goldSettlementInfoList [2].coefficient;
		oppositeDirection_coefficient = GoldSettlementManager.instance._goldSettlementInfoList [3].coefficient;
	}
	
	void Update () {
	
	}

    [ComBind]
    public void GoToNextLevel()
    {
		// The level canvas window is destroyed before the level manager moves on.
		ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.DestroyWindow("LevelCanvas");
        LevelManager.instance.GoToNextLevel();
    }

    [ComBind]
    public void Reset()
    {
        LevelManager.instance.ResetLevel();
    }

	/// <summary>
	/// For Endless and TimeTrial levels, win is overwritten to mean "new record". For other levels
	/// it is the mission result, and gold is the mission gold.
	/// </summary>
	public void Show(bool win, int gold, float distance = 0, float time = 0, int totalOvertake = 0, float totalSpeedtime = 0, float totalOppositeTime = 0, float score = 0)
    {
        MusicManager.instance.StopLevelMusic();      
        BikeControlEx.instance.StopMotoSound();
        btnEffect.SetActive(VehicleManager.instance.canLevelUpCurVehicle);

        // The multiplayer path only shows MultiSettlement and the restart button. No stats,
        // progress or gold are changed here.
        if (LevelManager.instance.isMultiplay)
        {
            background.isActive = true;
            multiContent.gameObject.SetActive(true);
            multiContent.GetComponent<MultiSettlement>().ShowContent(win, gold, distance, time, totalOvertake,
                     totalSpeedtime, totalOppositeTime, score);
            bottomButtons.MoveIn(0.0f);
            restartFail.gameObject.SetActive(true);
        }
        else
        {
            // Distance is rounded to two decimals for display, stats and gold. For example, 3.456
            // km becomes 3.46, and with a coefficient of 10 it earns (int)34.6 = 34 gold.
            double distanceTemp = Math.Round(distance, 2);
            txtScore.text = (int)score + "";
            // This score share is added to player experience, not to gold. For example, a score of
            // 1234.7 shows "1234" and gives (int)493.88 = 493 experience.
            int scoreGold = (int)(score * 0.4);

            txtDistance.text = distanceTemp + " KM";
            int distanceGold = (int)(distanceTemp * distance_coefficient);

            txtOvertake.text = totalOvertake + "";
            int overtakeGold = (int)(totalOvertake * overtake_coefficient);


            txtHighSpeed.text = Math.Round(totalSpeedtime, 1) + " s";
            int highGold = (int)(totalSpeedtime * highSpeed_coefficient);

            txtOpposite.text = Math.Round(totalOppositeTime, 1) + " s";
            int oppoGold = (int)(totalOppositeTime * oppositeDirection_coefficient);

            int missionGold = 0;

            // Games played, distance and time grow on every single-player settlement, whether won
            // or lost.
            PlayerData.instance.totalGamePlayed += 1;
            PlayerData.instance.totalDistance += (float)distanceTemp;
            PlayerData.instance.totalTime += (int)Mathf.Round(time);

            background.isActive = true;
            this.gameObject.SetActive(true);
            LevelType type = LevelManager.instance.curLevel.levelType;

            bool levelUp = false;

            // Experience is added between two level reads. Only a rise in level queues the
            // level-up panel.
            int curPlayerLevel = PlayerExpManager.instance.GetPlayerLevel();
            PlayerData.instance.playerExp += scoreGold;
            int newPlayerLevel = PlayerExpManager.instance.GetPlayerLevel();

            if (newPlayerLevel > curPlayerLevel)
            {
                // Skipped only when the current group is both the last unlocked one and group 3.
                // That is the case where a first clear may show the lucky-task guide instead.
                if (PlayerData.instance.GetLastUnlockLevel() != LevelManager.instance.curLevel.group || (LevelManager.instance.curLevel.group != 3 ))
                {
                    levelUp = true;
                    StartCoroutine(ShowLevelUPPanel());
                }
            }

            // Set whenever a popup coroutine is queued. Later it blocks the rate prompt, the
            // double-reward offer and the promotion pack.
            bool pop_other = false;

            // Mission gold stays 0 in these modes. Endless and TimeTrial double each of the four
            // stat amounts.
            if (type == LevelType.Gold || type == LevelType.Endless || type == LevelType.TimeTrial)
            {
                if (type == LevelType.Endless || type == LevelType.TimeTrial)
                {
                    distanceGold *= 2;
                    overtakeGold *= 2;
                    highGold *= 2;
                    oppoGold *= 2;
                }

                txtMission.text = "-";
                // Endless needs a strictly greater distance, and time trial also accepts a tie.
                // Both compare the raw distance but store the rounded one, and win then triggers
                // the new-record badge.
                if (type == LevelType.Endless)
                {
                    if (distance > PlayerData.instance.bestDistance)
                    {
                        win = true;
                        PlayerData.instance.bestDistance = (float)distanceTemp;
                    }
                }
                else if (type == LevelType.TimeTrial)
                {
                    if (distance >= PlayerData.instance.timetrialBestDistance)
                    {
                        win = true;
                        PlayerData.instance.timetrialBestDistance = (float)distanceTemp;
                    }
                }
                restartFail.gameObject.SetActive(true);

                if (win)
                {
                    StartCoroutine(ShowNewRecord());
                }
            }
            else
            {
                // A first clear of the newest unlocked group pays prizeFirst gold (not on a lucky
                // task) and cashFirst diamonds. It also sends an analytics event with the player's
                // state.
                missionGold = gold;
                if (win)
                {
                    // A win clears the failure tracking used by the failure popups below.
                    PlayerData.instance.curFailedLevelGroup = 0;
                    PlayerData.instance.totalLevelFailedCount = 0;
                    if (PlayerData.instance.GetLastUnlockLevel() == LevelManager.instance.curLevel.group)
                    {
                        if (!PlayerData.instance.onLuckyTask)
                        {
                            missionGold += LevelManager.instance.curLevel.prizeFirst;
                        }
                        
                        missionDiamond += LevelManager.instance.curLevel.cashFirst;

                        totaldiamondObj.SetActive(true);
                        txtTotalDiamond.text = missionDiamond + "";

                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data["Level"] = LevelManager.instance.curLevel.group + "";
                        data["PlayerLevel"] = PlayerExpManager.instance.GetPlayerLevel() + "";
                        data["MotorID"] = PlayerData.instance.curUseVehicle + "";
                        data["Gold"] = PlayerData.instance.gold + "";
                        data["Cash"] = PlayerData.instance.diamond + "";
                        Umeng.Analytics.Event("PlayerInfo", data);

                        if (LevelManager.instance.curLevel.group == 3 )
                        {
                            pop_other = true;
                            StartCoroutine(ShowGuideLuckyPanel());
                        }
                    }

                    txtMission.text = "√";
                    // At most one of these applies: the newbie buy guide, the lucky-task bonus
                    // gold, or the one-time free-bike purchase offer. The free-bike flag is
                    // cleared so that offer appears only once.
                    if (PlayerData.instance.newBieBuyMotor)
                    {
                        pop_other = true;
                        btnEffect.SetActive(true);
                        StartCoroutine(ShowGuideBuycar());
                    }
                    else if (PlayerData.instance.onLuckyTask)
                    {
                        missionGold += LevelManager.instance.curLevel.luckyTask;                       
                    }
                    else if (PlayerData.instance.UseFreeBike)
                    {
                        PlayerData.instance.UseFreeBike = false;
                        pop_other = true;
                        StartCoroutine(ShowBuyFreeBike());
                    }
                }
                else
                {
                    // On failing the newest unlocked group outside a lucky task, the skip panel
                    // slides in after 1.5 s showing the diamond cost.
                    if (PlayerData.instance.GetLastUnlockLevel() == LevelManager.instance.curLevel.group && !PlayerData.instance.onLuckyTask)
                    {
                        skipPanel.MoveIn(1.5f);
                        txtSkipcash.text = " × " + LevelManager.instance.curLevel.skipCash;
                    }
                    PlayerData.instance.UseFreeBike = false;
                    if (PlayerData.instance.newBieBuyMotor)
                    {
                        pop_other = true;
                        StartCoroutine(ShowGuideTryagain());
                    }
                    else
                    {
                        btnEffect.SetActive(true);
                        // Failures are counted per group. Two failures in group 7 give a count of
                        // 2, and a following failure in group 8 restarts the count at 1.
                        if (PlayerData.instance.curFailedLevelGroup == LevelManager.instance.curLevel.group)
                        {
                            PlayerData.instance.totalLevelFailedCount += 1;
                        }
                        else
                        {
                            PlayerData.instance.curFailedLevelGroup = LevelManager.instance.curLevel.group;
                            PlayerData.instance.totalLevelFailedCount = 0;
                            PlayerData.instance.totalLevelFailedCount += 1;
                        }
                        txtMission.text = "×";
                        // Failure popups are only considered when no level-up panel is queued.
                        if (!levelUp)
                        {
                            // The novice pack popup appears at most once, because its coroutine
                            // sets firstOnLevelFailed.
                            if (PlayerData.instance.noviceIap && !PlayerData.instance.firstOnLevelFailed)
                            {
                                pop_other = true;
                                StartCoroutine(ShowFirstOnLevelFailed());
                            }
                            else
                            {
                                // The upgrade guide is for groups below 10, after two or more
                                // failures, while the player has never upgraded a bike attribute.
                                if (!PlayerData.instance.haveUpBikeAttribute && LevelManager.instance.curLevel.group < 10 && PlayerData.instance.totalLevelFailedCount >= 2)
                                {
                                    pop_other = true;
                                    StartCoroutine(ShowGuideUP());
                                }

                                // From group 10 on, a free-bike trial may pop when a free vehicle
                                // exists, a video is available and there are at least two
                                // failures. The chance is 15% at exactly two failures and 30% at
                                // three or more.
                                if (LevelManager.instance.curLevel.group >= 10 && !PlayerData.instance.onLuckyTask)
                                {
                                    if (VehicleManager.instance.GetFreeVehicleInfo() != null && PlayerData.instance.totalLevelFailedCount >= 2 && AdManager.instance.curAd.HasVideo(AlneNorAd.PAGE_MAIN))
                                    {
                                        int random = UnityEngine.Random.Range(0, 100);
                                        if (PlayerData.instance.totalLevelFailedCount == 2)
                                        {
                                            if (random < 15)
                                            {
                                                pop_other = true;
                                                StartCoroutine(ShowFreeBike());
                                            }
                                        }
                                        else if (PlayerData.instance.totalLevelFailedCount >= 3)
                                        {
                                            if (random < 30)
                                            {
                                                pop_other = true;
                                                StartCoroutine(ShowFreeBike());
                                            }
                                        }
                                        else
                                        {
                                            if (random < 40)
                                            {
                                                pop_other = true;
                                                StartCoroutine(ShowFreeBike());
                                            }
                                        }
                                    }
                                }

                                // When nothing else was queued, a promotion pack pops with a 50%
                                // chance after two or more failures.
                                IapInfo packageIapInfo = IapManager.instance.GetPromotionIapInfo();
                                if (!pop_other && PlayerData.instance.totalLevelFailedCount >= 2 && packageIapInfo != null)
                                {
                                    int random = UnityEngine.Random.Range(0, 100);
                                    if (random < 50)
                                    {
                                        pop_other = true;
                                        IapManager.instance.GAPackage(packageIapInfo.id, "Open", "System");
                                        StartCoroutine(ShowRecommenIapPanel());
                                    }
                                }
                            }
                        }
                    }                

                }

                // Next is shown on a win and Restart on a failure. Both are disabled during a
                // lucky task.
                nextWin.gameObject.SetActive(win);
                restartFail.gameObject.SetActive(!win);
                nextWin.GetComponent<MultiImageButton>().interactable = !PlayerData.instance.onLuckyTask;
                restartFail.GetComponent<MultiImageButton>().interactable = !PlayerData.instance.onLuckyTask;

                if (win )
                {
                    if (!PlayerData.instance.onLuckyTask )
                    {                     
                        // Progress moves only forward and below 60. In group 12 with curLevel 12
                        // it becomes 13, but a curLevel of 15 stays as it is.
                        if (PlayerData.instance.curLevel <= LevelManager.instance.curLevel.group && PlayerData.instance.curLevel < 60)
                        {
                            PlayerData.instance.curLevel = LevelManager.instance.curLevel.group + 1;
                        }
                    }
                }
            }

            // The labels show the per-stat gold before any multiplier, and the total is their sum.
            txtDisGold.text = distanceGold + "";
            txtOverGold.text = overtakeGold + "";
            txtHighGold.text = highGold + "";
            txtOppoGold.text = oppoGold + "";
            txtMissionGold.text = missionGold + "";

            totalGold = distanceGold + overtakeGold + highGold + oppoGold + missionGold;

            tempGold = totalGold;
            txtTotalGold.text = totalGold + "";

            #region 无尽和计时的奖励
            if (type == LevelType.Endless || type == LevelType.TimeTrial)
            {
                if (LevelManager.instance.curLevel.sceneTime == SceneTime.Dusk)
                {
                    // Rounded up via decimal. For example, 95 gold at dusk gives ceil(104.5) =
                    // 105, and 95 at night gives 114.
                    totalGold = (int)Math.Ceiling(totalGold * 1.1m);
                    jinbijiacheng *= 1.1f;

                    doubleCoinObj.SetActive(true);
                    txt_reward.text = "×" + jinbijiacheng;
                }
                else if (LevelManager.instance.curLevel.sceneTime == SceneTime.Night)
                {
                    totalGold = (int)Math.Ceiling(totalGold * 1.2m);
                    jinbijiacheng *= 1.2f;

                    doubleCoinObj.SetActive(true);
                    txt_reward.text = "×" + jinbijiacheng;
                }
            }
            #endregion

            SoundManger.instance.PlayCompleteSound(win);

            // Both coroutines start together. The coin effect fires at 2 s, before the 3 s popups.
            StartCoroutine(ShowContentPanel(win));            

            StartCoroutine(ShowCoinEffect());

            // An interstitial is requested from group 6 on, tagged with the outcome.
            if (LevelManager.instance.curLevel.group >= 6)
            {
                AdManager.instance.ShowInterstitial(win ? "success" : "fail", AdManager.INTERSECT_CUSTOM_ENDLEVEL);
            }

            // True only when the rate prompt is queued, which rules out the double-reward offer
            // for the same settlement.
            bool IsNormalLevel = false;

            if (PlayerData.instance.canRate)
            {
                if (win && LevelManager.instance.curLevel.group >= 4 && !levelUp && !pop_other)
                {
                    IsNormalLevel = true;
                    StartCoroutine(ShowRate());
                }
            }

            // The double-reward offer needs a regular win above group 10 with no other popup. It
            // comes at every third consecutive pass or later, when a level video exists and ads
            // aren't disabled.
            if (!IsNormalLevel && win && type != LevelType.Endless && type != LevelType.TimeTrial && LevelManager.instance.curLevel.group > 10 && !levelUp && !pop_other)
            {                   
                PlayerData.instance.continuousPassLevelCount += 1;
                if (PlayerData.instance.continuousPassLevelCount >= 3 && AdManager.instance.curAd.HasVideo(AlneNorAd.PAGE_LEVEL) && !PlayerData.instance.noAds)
                {
                    // No payout here. Both branches of the offer window pay instead.
                    doubleRewardsOffered = true;
                    StartCoroutine(ShowDoubleRewards());
                }
                else
                {
                    // This payout runs before ShowCoinEffect, which fires 2 s later and pays what
                    // the lucky or double-coin multipliers add to totalGold.
                    PlayerData.instance.gold += totalGold;
                    PlayerData.instance.diamond += missionDiamond;
                    PlayerData.instance.totalGold += totalGold;
                    PlayerData.instance.totalDiamond += missionDiamond;
                    if (!PlayerData.instance.haveBuyDoubleCoin)
                    {
                        txtTotalGold.text = totalGold + "";
                    }                       
                    txtTotalDiamond.text = LevelManager.instance.curLevel.cashFirst + "";
                }
            }
            else
            {
                // A failed regular level above group 10 breaks the pass streak. Every settlement
                // reaching this branch is paid at once.
                if (!win && type != LevelType.Endless && type != LevelType.TimeTrial && LevelManager.instance.curLevel.group > 10)
                {                        
                    PlayerData.instance.continuousPassLevelCount = 0;                        
                }
                PlayerData.instance.gold += totalGold;
                PlayerData.instance.diamond += missionDiamond;
                PlayerData.instance.totalGold += totalGold;
                PlayerData.instance.totalDiamond += missionDiamond;
                if (!PlayerData.instance.haveBuyDoubleCoin)
                {
                    txtTotalGold.text = totalGold + "";
                }
                txtTotalDiamond.text = LevelManager.instance.curLevel.cashFirst + "";
            }

            // Whole UTC days since first start. Each tracking event is sent once, from day 1 to 5
            // on any settlement, or on day 0 when group 3 is settled.
            var day = (DateTime.UtcNow - PlayerData.instance.firstStartTime).Days;
            if (day >= 1 && day <= 5)
            {
                if (!PlayerData.instance.trackLevelTwice)
                {
                    AdManager.instance.curAd.TrackEvent("dtrf9v");
                    PlayerData.instance.trackLevelTwice = true;
                }
            }
            else if(day == 0)
            {
                if (!PlayerData.instance.trackLevelFirst && LevelManager.instance.curLevel.group == 3)
                {
                    AdManager.instance.curAd.TrackEvent("c8ejdo");
                    PlayerData.instance.trackLevelFirst = true;
                }                       
            }
        }       
    }

    /// <summary>
    /// Only stops the music and engine sound and sets the level-up effect. It shows no results.
    /// </summary>
    public void ShowMultiplay(bool win, int gold, float distance = 0, float time = 0, int totalOvertake = 0, float totalSpeedtime = 0, float totalOppositeTime = 0, float score = 0)
    {
        MusicManager.instance.StopLevelMusic();      
        BikeControlEx.instance.StopMotoSound();
        btnEffect.SetActive(VehicleManager.instance.canLevelUpCurVehicle);
    }

    /// <summary>
    /// Sets the enterGarage flag and loads the garage scene, with a top banner requested first.
    /// </summary>
    public void OpenGarage()
    {
        AdManager.instance.curAd.ShowBanner(AlneNorAd.TOP, AlneNorAd.PAGE_MAIN);
        PlayerData.instance.enterGarage = true;
        SceneManager.LoadScene("StartGarage");
    }

    public void SkipLevel()
    {
        Debug.Log("SkipLevel,UISettlement");

        new AndroidJavaObject("com.garrara.caichedazz.vivo.MyUtils").CallStatic("adkaiguankongzhi", 5);

        // With enough diamonds, the cost is deducted, the next group is unlocked and made current,
        // and the game moves to it.
        if (PlayerData.instance.diamond >= LevelManager.instance.curLevel.skipCash)
        {
            PlayerData.instance.skipBuyingDiamond = false;
            PlayerData.instance.diamond -= LevelManager.instance.curLevel.skipCash;
            PlayerData.instance.UnlockLevel(LevelManager.instance.curLevel.group + 1);
            PlayerData.instance.curLevel = LevelManager.instance.curLevel.group + 1;
            skipPanel.MoveOut();
            GoToNextLevel();
        }
        else
        {           
            // The flag marks the purchase as made for skipping. The pack is looked up by the
            // diamonds needed.
            PlayerData.instance.skipBuyingDiamond = true;
            IapManager.instance.InPurchasing(IapManager.instance.GetIapInfoWithNeedDiamond(LevelManager.instance.curLevel.skipCash));
        }
    }

    /// <summary>
    /// Doubles the gold if double coin was bought, then animates whenever the gold differs from
    /// tempGold. A dusk or night bonus alone also triggers it, for example 100 counting up to 120
    /// at night.
    /// </summary>
    private void HaveDoubleCoin()
    {
        if (PlayerData.instance.haveBuyDoubleCoin)
        {
            totalGold *= 2;
            jinbijiacheng *= 2;            
        }

        if (tempGold != totalGold)
        {
            doubleCoinObj.SetActive(true);
            txt_reward.text = "×" + jinbijiacheng;
            PlayDoubleCoinObjEnd();
        }
    }

    IEnumerator ShowLevelUPPanel()
    {
        yield return new WaitForSeconds(3);
        // Reads the level after Show has added experience, so this is the new level's reward.
        PlayerExpInfo info = PlayerExpManager.instance.GetPlayerExpInfoWithLevel(PlayerExpManager.instance.GetPlayerLevel());

        if (info != null)
        {
            HUD.instance.ControlBGisActive(true);
            levelupPanel.MoveIn(0.1f);
            txtLevelupGold.text = info.gold + "";
            txtLevelupDiamond.text = info.diamond + "";
            txtLevelupLevel.text = Language.instance.GetText(71) +"  " + PlayerExpManager.instance.GetPlayerLevel() + " !";

            // The level-up reward is paid when the panel appears, not when it is closed.
            PlayerData.instance.gold += info.gold;
            PlayerData.instance.diamond += info.diamond;
            PlayerData.instance.totalGold += info.gold;
            PlayerData.instance.totalDiamond += info.diamond;
        }
        
    }

    /// <summary>
    /// After closing, the bike window opens if the vehicle tied to the player's experience exists
    /// and isn't bought yet.
    /// </summary>
    public void HideLevelUPPanel()
    {
        HUD.instance.ControlBGisActive(false);
        levelupPanel.MoveOut();
        VehicleCfgInfo info = VehicleManager.instance.GetVehicleInfoWithPlayerExp();
        if (info != null && PlayerData.instance.GetBoughtVehicle(info.id) == null )
        {
            ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("ShowBike")
                .GetGameObject()
                .GetComponent<UIShowBikeWnd>().ShowCar(info.id,true);
        }
    }

    IEnumerator ShowGuideLuckyPanel()
    {
        yield return new WaitForSeconds(3);
        HUD.instance.ControlBGisActive(true);
        guideLuckyPanel.MoveIn(0.1f);
       
    }

    /// <summary>
    /// Sets the lucky-guide flag and loads the garage scene.
    /// </summary>
    public void OnGuideLucky()
    {
        HUD.instance.ControlBGisActive(false);
        PlayerData.instance.guideLuckyToMain = true;
        SceneManager.LoadScene("StartGarage");
    }

    IEnumerator ShowLuckyTask()
    {
        yield return new WaitForSeconds(3);
        PlayDoubleCoinObjEnd();        
    }

    /// <summary>
    /// Counts the total label up from tempGold to totalGold with a coin sound, starting after 3 s.
    /// </summary>
    IEnumerator ShowDoubleCoin()
    {
        yield return new WaitForSeconds(3);
        
        int shownGold = tempGold;
        while (shownGold != totalGold)
        {
            SoundManger.instance.PlayCoinCount(true);
            // Large gaps finish in about a second. With a deltaTime of 0.02, a gap of 100 exceeds
            // 50, so the label moves 2 per frame, while a gap of 30 moves 1 per frame.
            if (totalGold - tempGold > 1/Time.deltaTime)
            {
                shownGold = (int)Mathf.MoveTowards(shownGold, totalGold, (totalGold - tempGold) * Time.deltaTime);
            }
            else
            {
                shownGold = (int)Mathf.MoveTowards(shownGold, totalGold, 1);
            }
           
            txtTotalGold.text = shownGold + "";
            // Waits roughly one frame between steps.
            yield return new WaitForSeconds(Time.deltaTime);
        }
        SoundManger.instance.PlayCoinCount(false);
    }

    private void PlayDoubleCoinObjEnd()
    {
        StartCoroutine(ShowDoubleCoin());      
    }

    /// <summary>
    /// The badge appears at once. After 2.5 s the seal sound plays and the badge shrinks.
    /// </summary>
    IEnumerator ShowNewRecord()
    {
        newRecord.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.5f);
        SoundManger.instance.PlaySealSound();
        newRecord.ScaleToSmall(0);
    }

    /// <summary>
    /// The zero wait defers this to a later frame. Then the win or default panel animation plays
    /// and the bottom buttons slide in.
    /// </summary>
    IEnumerator ShowContentPanel(bool win)
    {
        yield return new WaitForSeconds(0);
        overAnimation = contentPanel.GetComponent<Animation>();      
        string[] panelAnimation = { "UISettlementWin", "UISettlementDefault" };

        overAnimation.Play(win ? panelAnimation[0] : panelAnimation[1]);
        reddot.SetActive(VehicleManager.instance.canLevelUpCurVehicle);
        bottomButtons.MoveIn();
    }

    IEnumerator ShowCoinEffect()
    {
        yield return new WaitForSeconds(2);

        // A lucky task multiplies totalGold, then clears all lucky-task state. It also sets the
        // next lucky task no sooner than 4 h from now.
        int paidGold = totalGold;
        // During a lucky task, double coin isn't applied here. For example, 100 paid times a lucky
        // multiple of 3 gives 300, and 200 more is paid below.
        if (PlayerData.instance.onLuckyTask)
        {
            jinbijiacheng *= PlayerData.instance.luckyMultiple;
            doubleCoinObj.SetActive(true);
            txt_reward.text = "×" + jinbijiacheng;
            totalGold *= PlayerData.instance.luckyMultiple;

            PlayerData.instance.onLuckyTask = false;
            PlayerData.instance.luckyTaskTime = DateTime.UtcNow.AddHours(4);
            PlayerData.instance.luckyLevelId = 0;
            PlayerData.instance.luckyMotorId = 0;
            PlayerData.instance.luckyMultiple = 1;
            PlayDoubleCoinObjEnd();
        }
        else
        {
            HaveDoubleCoin();
        }

        // A reward already paid gets what the multipliers added. An offered double reward is
        // paid whole by the offer window.
        if (!doubleRewardsOffered)
        {
            PlayerData.instance.gold += totalGold - paidGold;
            PlayerData.instance.totalGold += totalGold - paidGold;
        }
    }

    /// <summary>
    /// After 3 s, marks the novice pack as shown, opens its panel and logs the open.
    /// </summary>
    IEnumerator ShowFirstOnLevelFailed()
    {
        yield return new WaitForSeconds(3);
        PlayerData.instance.firstOnLevelFailed = true;
        ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("NoviceIapPanel");
        IapManager.instance.GAPackage((int)IapType.NovicePack, "Open", "System");

    }

    /// <summary>
    /// After 3 s, marks the special package as available and visible, sets its time to one local
    /// day ahead and opens its panel.
    /// </summary>
    IEnumerator ShowSpecialPackage()
    {
        yield return new WaitForSeconds(3);
        PlayerData.instance.haveSpecialPackage = true;
        PlayerData.instance.showSpecialIapIcon = true;
        PlayerData.instance.totalCancelPayKey = 3;
        PlayerData.instance.totalCancelPayKey = 1;
        PlayerData.instance.specialPackageTime = DateTime.Now.AddDays(1);
        ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("SpecialIapPanel");
    }

    /// <summary>
    /// Opens the free-bike window in trial mode with its texts, for the vehicle the manager offers
    /// for free.
    /// </summary>
    IEnumerator ShowFreeBike()
    {
        yield return new WaitForSeconds(3);
        VehicleCfgInfo info = VehicleManager.instance.GetFreeVehicleInfo();
        ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("TryBikeFreeWindowPanel")
            .GetGameObject()
            .GetComponent<UITryBikeFreeWnd>().ShowCar(Language.instance.GetText(70), Language.instance.GetText(98), Language.instance.GetText(95), info.id,TryFreeBkeState.Show);
    }

    /// <summary>
    /// Opens the recommended pack panel after 3 s, then clears its flag.
    /// </summary>
    IEnumerator ShowRecommenIapPanel()
    {
        yield return new WaitForSeconds(3);
        ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("RecommenIapPanel");
        PlayerData.instance.showRecommendPackage = false;
    }

    /// <summary>
    /// Shows the upgrade guide and moves its pointer onto it over one second.
    /// </summary>
    IEnumerator ShowGuideUP()
    {
        yield return new WaitForSeconds(3);
        guideUpObj.SetActive(true);
        iTween.MoveTo(guideUpMoveObj.gameObject, iTween.Hash("position", guideUpObj.transform.position, "time", 1.0f));
    }

    /// <summary>
    /// Sets the flag that guides the garage to attribute upgrades, then opens the garage.
    /// </summary>
    public void GuideToGarage()
    {        
        PlayerData.instance.guideToUpAttribute = true;
        OpenGarage();
    }

    /// <summary>
    /// Shows the try-again guide and moves its pointer to the marker over one second.
    /// </summary>
    IEnumerator ShowGuideTryagain()
    {
        yield return new WaitForSeconds(3);
        guideTryObj.SetActive(true);

        iTween.MoveTo(guideTryMoveObj.gameObject, iTween.Hash("position", guideTryMark.gameObject.transform.position, "time", 1.0f));
    }

    /// <summary>
    /// Shows the buy guide and moves its pointer onto it over one second.
    /// </summary>
    IEnumerator ShowGuideBuycar()
    {
        yield return new WaitForSeconds(3);
        guideBuyObj.SetActive(true);
        iTween.MoveTo(guideBuyMoveObj.gameObject, iTween.Hash("position", guideBuyObj.transform.position, "time", 1.0f));
    }

    /// <summary>
    /// Same window as the trial offer, with purchase texts and the Buy state.
    /// </summary>
    IEnumerator ShowBuyFreeBike()
    {
        yield return new WaitForSeconds(3);
        VehicleCfgInfo info = VehicleManager.instance.GetFreeVehicleInfo();
        ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("TryBikeFreeWindowPanel")
            .GetGameObject()
            .GetComponent<UITryBikeFreeWnd>().ShowCar(Language.instance.GetText(96), Language.instance.GetText(99), Language.instance.GetText(101),info.id,TryFreeBkeState.Buy);
    }

    /// <summary>
    /// Opens the rate prompt through the HUD after 3 s.
    /// </summary>
    IEnumerator ShowRate()
    {
        yield return new WaitForSeconds(3);
        UIManager.instance.hud.ShowRate(true);
    }

    /// <summary>
    /// The window opens at 3 s, after ShowCoinEffect has already scaled totalGold at 2 s, so both
    /// branches pay that scaled amount.
    /// </summary>
    IEnumerator ShowDoubleRewards()
    {
        yield return new WaitForSeconds(3);
        ClientCore.TSingleton<ClientCore.UIManagerT>.Singleton.ShowWindow("DoubleAwardWindowPanel")
            .GetGameObject()
            .GetComponent<UICommonWnd>().ShowDoubleRewards(() =>
        {
            Umeng.Analytics.Event("PlayVideo", "ADDMONEY");
            // After the video, gold is doubled, a bought double coin may double it again, the
            // player is paid, and the bottom banner is requested.
            AdManager.instance.PlayVideo(AdManager.ADDMONEY_TYPE, (int adValue) =>
            {
                // The watched video doubles the reward, which is paid here.
                totalGold *= 2;
                jinbijiacheng *= 2;
                HaveDoubleCoin();
                PlayerData.instance.gold += totalGold;
                PlayerData.instance.diamond += missionDiamond;
                PlayerData.instance.totalGold += totalGold;
                PlayerData.instance.totalDiamond += missionDiamond;
                AdManager.instance.curAd.ShowBanner(AlneNorAd.BOTTOM, AlneNorAd.PAGE_LEVEL);
            });
        }, () =>
        {
            // Decline path: pays the unmultiplied reward.
            PlayerData.instance.gold += totalGold;
            PlayerData.instance.diamond += missionDiamond;
            PlayerData.instance.totalGold += totalGold;
            PlayerData.instance.totalDiamond += missionDiamond;
            if (!PlayerData.instance.haveBuyDoubleCoin)
            {
                txtTotalGold.text = totalGold + "";
            }
            txtTotalDiamond.text = LevelManager.instance.curLevel.cashFirst + "";
        });
    }
}
