using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ClientCore;

/// <summary>
/// Runs a level (Global prefab): when the "Level" scene loads it opens the HUD and counts down;
/// while racing it keeps time, distance, stages, score and the task timers, and ends the run.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    public LevelInfo curLevel;
    public float time;          // seconds left
    public float totalTime;     // seconds raced
    public float totalScore;
    public int goldCollection;
    public bool isMultiplay;
    public float _totalSpeedTime;
    public float _totalOppositeDirectionTime;
    public float _maxOvertakeScore = 1000;

    HUD _hud;
    int _stage;
    float _lastZ;
    float _speedTime;
    float _oppositeTime;

    void Awake()
    {
        instance = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Level")
        {
            StartLevel();
        }
    }

    bool hasGoal
    {
        // Endless and TimeTrial have no finish line: they are ridden as far as possible.
        get { return curLevel.levelType != LevelType.Endless && curLevel.levelType != LevelType.TimeTrial; }
    }

    bool timed
    {
        get { return curLevel.levelType != LevelType.Endless; }
    }

    void StartLevel()
    {
        StopAllCoroutines();
        GameStateManager.state = GameState.Finished;
        PlayerData data = PlayerData.instance;
        curLevel = LevelInfo.GetLevelInfo(data.onLuckyTask ? data.luckyLevelId : data.curLevel);
        // Only mission groups (1..60) are kept in the unlocked list; mode levels (111+) stay out.
        if (data.curLevel <= 60)
        {
            data.UnlockLevel(data.curLevel);
        }
        data.reviveCount = 0;
        data.diamondReviveCount = 0;
        time = curLevel.time;
        totalTime = 0;
        totalScore = 0;
        goldCollection = 0;
        _totalSpeedTime = 0;
        _totalOppositeDirectionTime = 0;
        _stage = 0;
        _lastZ = 0;
        _speedTime = 0;
        _oppositeTime = 0;

        _hud = TSingleton<UIManagerT>.Singleton.ShowWindow("LevelCanvas").GetComponent<HUD>();
        if (data.newBie)
        {
            _hud.StartNewBie(() =>
            {
                PlayerData.instance.newBie = false;
                PlayerData.instance.newBieBuyMotor = true;
            });
        }
        else if (!data.guideOverTake)
        {
            _hud.ShowGuideOverTake();
        }
        _hud.ShowLevelInfo(true, curLevel.group);
        // A flag per stage; the last one is the finish.
        List<float> stages = new List<float>();
        for (int i = 1; i <= curLevel.stageCount; i++)
        {
            stages.Add((float)i / curLevel.stageCount);
        }
        _hud.InitProgress(hasGoal, hasGoal ? stages : null);
        _hud.ShowTaskSpeed(true, curLevel.taskSpeed);
        _hud.ShowRemainTime(timed, time);
        _hud.ShowQuestTip();
        StartCoroutine(CountDownAndRun());
    }

    IEnumerator CountDownAndRun()
    {
        for (int n = 3; n >= 0; n--)
        {
            ShowCountDown(n);
            yield return new WaitForSeconds(1);
        }
        ShowCountDown(-1);
        GameStateManager.state = GameState.Running;
    }

    void Update()
    {
        bool running = GameStateManager.state == GameState.Running && _hud != null && BikeControlEx.instance != null;
        // The last ten seconds tick (HUD.ProcessTime sets the volume).
        SoundManger.instance.PlayCountDownSound(running && timed && time < 10);
        if (!running)
        {
            return;
        }
        float dt = Time.deltaTime;
        BikeControlEx bike = BikeControlEx.instance;
        totalTime += dt;
        if (timed)
        {
            time -= dt;
        }
        _hud.ShowRemainTime(timed, Mathf.Max(0, time));

        // Distance is the bike's z in metres; a metre ridden scores a point.
        float z = bike.posZ;
        if (z > _lastZ)
        {
            totalScore += z - _lastZ;
            _lastZ = z;
        }
        _hud.ShowDistance(true, z / 1000f);
        _hud.ShowScore(totalScore);
        if (hasGoal)
        {
            _hud.UpdateCursor(z / curLevel.distance);
            int stage = (int)(z * curLevel.stageCount / curLevel.distance);
            if (stage > _stage && stage < curLevel.stageCount)
            {
                _stage = stage;
                _hud.RefreshFlag(stage);
                AddTime(curLevel.passTime);
            }
        }
        else
        {
            float best = curLevel.levelType == LevelType.Endless ? PlayerData.instance.bestDistance : PlayerData.instance.timetrialBestDistance;
            _hud.ShowBestDistance(true, (float)Math.Round(Mathf.Max(best, z / 1000f), 2));
        }

        // High speed (above the level's task speed) and the opposite lane (x < 0): the current
        // streak is shown, the totals are paid at the settlement.
        bool fast = bike.speedKmh > curLevel.taskSpeed;
        _speedTime = fast ? _speedTime + dt : 0;
        _totalSpeedTime += fast ? dt : 0;
        _hud.ShowSpeedTime(true, _speedTime, fast);
        bool opposite = bike.posX < 0;
        _oppositeTime = opposite ? _oppositeTime + dt : 0;
        _totalOppositeDirectionTime += opposite ? dt : 0;
        _hud.ShowOpposingTime(_oppositeTime);

        if (timed && time <= 0)
        {
            time = 0;
            GameStateManager.state = GameState.Finished;
            _hud.GameOver(false);
        }
        else if (hasGoal && z >= curLevel.distance)
        {
            Finish(z);
        }
    }

    // The bike reached the level's distance.
    void Finish(float z)
    {
        GameStateManager.state = GameState.Finished;
        if (PlayerData.instance.newBie)
        {
            UINewBie.instance.Finish();
        }
        // LimitSpeed is won only at an average speed (km/h = units per second * 2.5) of taskSpeed;
        // otherwise GameOver settles it as a loss.
        if (curLevel.levelType == LevelType.LimitSpeed && z / totalTime * 2.5f < curLevel.taskSpeed)
        {
            _hud.GameOver(false);
            return;
        }
        BikeControlEx.instance.ShowEnd();
        int gold = curLevel.levelType == LevelType.Gold ? goldCollection : curLevel.prize;
        _hud.settlement.Show(true, gold, z / 1000f, totalTime, _hud._totalOverTakeNum, _totalSpeedTime, _totalOppositeDirectionTime, totalScore);
    }

    public void AddTime(float t)
    {
        time += t;
        HUD.instance.PlayAddOrSubTime(t);
    }

    // An overtake in a combo of n scores n * 100, capped.
    public void AddOverTakeScore(int combo)
    {
        totalScore += Mathf.Min(_maxOvertakeScore, combo * 100f);
    }

    // 3, 2, 1, 0 show that count-down picture (0 with the go sound); below 0 hides it.
    public void ShowCountDown(int n)
    {
        HUD hud = HUD.instance;
        hud.countDown.gameObject.SetActive(n >= 0);
        if (n >= 0)
        {
            hud.countDown.sprite = hud.countDownSprites[n];
        }
        if (n == 0)
        {
            hud.PlayGoSound();
        }
    }

    // A crash ends the high-speed and opposite-lane streaks.
    public void OnBikeCrash()
    {
        _speedTime = 0;
        _oppositeTime = 0;
    }

    public void ResetLevel()
    {
        SceneManager.LoadScene("Level");
    }

    // The settlement (or the skip) has already moved PlayerData.curLevel on to the next group,
    // which the reloaded scene plays.
    public void GoToNextLevel()
    {
        SceneManager.LoadScene("Level");
    }
}
