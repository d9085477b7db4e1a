using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using ClientCore;

public class HUD : WWindow
{
    /// <summary>
    /// Looked up through TSingletonn&lt;HUD&gt;.Instance on every access, apart from the
    /// UIManager.instance.hud reference that Start sets and OnDestroy clears.
    /// </summary>
    public static HUD instance
    {
        get
        {
            return TSingletonn<HUD>.Instance;
        }
    }
    /// <summary>
    /// 过车引导
    /// </summary>
    public GameObject guideOvertake;
    public UIBackground backGround;
    [Tooltip("KM/H")]
    public Text txtSpeed;
    [Tooltip("KM/H")]
    public Text txtTaskSpeed;
    public Text txtScore;
    public Text txtOverTakeCount;
    public Slider sliderOverTakeTime;

    [Tooltip("高速时间")]
    public Text txtTime;
    public RectTransform cursor;
    public Text txtSpeedTime;       //加速时间
    public Text txtOpposingTime;       //无限加速时间

    [Header("进度条")]
    public GameObject progressBar;
    public Transform progressFlag;
    public Sprite flagOn;
    public Sprite flagOff;
    public Text txtExtraLabel;

    [Header("暂停界面")]
    public Transform pausePanel;

    [Header("结束界面")]
    public Transform gameOverPanel;
    public GameObject playVideoBtn;
    public Text txtDiamond;

    [Header("结算")]
    public UISettlement settlement;

    [Header("车祸")]
    public Sprite[] crashSprites;

    [Header("倒计时")]
    public Sprite[] countDownSprites;
    public Image effect;
    public Image countDown;

    [Header("命令")]
    public GameObject speedTimeGO;
    public GameObject opposingTimeGo;
    public GameObject overTakeGo;
    public GameObject taskSpeedGO;
    public GameObject distanceGO;
    public GameObject remainTimeGO;
    public GameObject bestDistanceGO;
    public GameObject goldGO;
    public GameObject speedRearchGO;
    public GameObject levelInfoGO;
    public GameObject steerGO;
    public GameObject questTipGo;
    public GameObject infoProgressGo;
    public GameObject windGo;
    public GameObject progressHeader;

    [Header("评价")]
    public UITweener rateGO;

    [Header("High LightLight")]
    public Image reciprocalBar;

    [Header("飘字")]
    public Text txtDistance;
    public Text txtBestDistance;
    public Text txtFloat;
    public Text txtAddScore;

    public Text txtAddCurLevelTime;

    [Header("暂停画面")]
    public Text txtGold;
    public Text txtGameOverTitle;
    public Text txtGameOverLife;
    public Text txtLevelInfo;
    public Text txtQuestTip;
    public Text txtQuestTip2;
    public Text txtRateMes;

    /// <summary>
    /// Default means no revive flow is running. ReviveTick means the game-over panel is up and
    /// Update is shrinking the revive bar. ShowSettlement lasts one frame, in which Update calls
    /// OnEnd.
    /// </summary>
    public enum HUDState
    {
        Default,
        ReviveTick,
        ShowSettlement,
    }

    private HUDState _state = HUDState.Default;
    /// <summary>
    /// Filled by InitProgress in stage order; RefreshFlag switches sprites by index in this list.
    /// </summary>
    private List<Image> _imgFlags = new List<Image>();

    //暂停菜单的显示参数
    private bool playtimeAnimation = false;
    /// <summary>
    /// Each *Animation flag is set when an iTween move starts for its widget and cleared by that
    /// move's oncomplete callback; while a flag is set, new move requests for that widget are
    /// skipped.
    /// </summary>
    private bool HighSpeedAnimation = false;
    private bool OpposingAnimation = false;
    /// <summary>
    /// Rest and slid-out positions, captured once in Start before any tween moves the widgets.
    /// </summary>
    private Vector3 beginV3 = new Vector3(0, 0, 0);
    private Vector3 endV3 = new Vector3(0, 0, 0);
    private Vector3 overTakeBV3 = new Vector3(0, 0, 0);
    private Vector3 overTakeEV3 = new Vector3(0, 0, 0);
    private Vector3 opposingBV3 = new Vector3(0, 0, 0);
    private Vector3 opposingEV3 = new Vector3(0, 0, 0);
    private int _nativeAdPointY;
    /// <summary>
    /// True from OnPause until HidePausePanel; ProcessTime mutes the countdown sound while it is
    /// set, and BackToEntryScene checks it.
    /// </summary>
    private bool _isPanelPauseActive = false;
    private int _reviveCount = 0;
    public SpawnPool spawnPool;

    public GameObject touchMode;
    public GameObject tiltMode;

    public UINewBie uiNewBiew;

    //完成的旗帜结束点（新手用）
    [SerializeField]
    public RectTransform endFlag;
    //Native定位标志
    [SerializeField]
    public RectTransform nativeAdPoint;

    /// <summary>
    /// txtTime blends between these two colours while the remaining time is under ten seconds.
    /// </summary>
    public Color textRedColor = new Color(1f, 0.176f, 0.176f);
    public Color textOrangeColor = new Color(1f, 0.702f, 0f);
    private Vector3 textScaleVec = new Vector3(1.2f, 1.2f, 1);
    /// <summary>
    /// Number of 0.1 s ticks in the "+Ns" fade-out; it is set back to 10 once the fade ends.
    /// </summary>
    private int _fadeoutTime = 10;
    /// <summary>
    /// Starting number for the resume countdown. StartCountdownAndRun counts it down to -1, so
    /// HidePausePanel must set it back to 3 before each resume.
    /// </summary>
    private int _countDownTime = 3;
    /// <summary>
    /// Current overtake combo; PlayOverTakeCar sets it to 0 once the combo slider drains empty.
    /// </summary>
    public int _overtakeCarCount = 0;
    public GameObject strakeTop;

    /// <summary>
    /// Time.time at the moment the game-over panel opened; Update measures the revive countdown
    /// from here.
    /// </summary>
    private float _reviveStartTick = 0;
    private float _reviveTime = 0;
    /// <summary>
    /// Speed read when the game-over panel opens, so a revive can put the bike back at that speed
    /// through DelayReset.
    /// </summary>
    private float _curmoveSpeed = 0;
    /// <summary>
    /// Coin effects spawned by PlayGoldEffect; Update despawns each one when it gets near the gold
    /// counter.
    /// </summary>
    private List<Transform> _goldTransList = new List<Transform>();
    private bool OverTakeAnimation = false;

    public UIFloatNumberManager floatManager;
    public UnityEngine.Camera hudCamera;

    //金币声音
    public AudioSource goSound;

    /// <summary>
    /// Overtakes in this run, set to 0 in Start and passed to the settlement screen.
    /// </summary>
    public int _totalOverTakeNum = 0;

    void Start()
    {
        _totalOverTakeNum = 0;
        //初始化位置；
        beginV3 = speedTimeGO.transform.position;
        // The end positions keep the y and z of their rest positions and take only x from
        // taskSpeedGO. For example, overTakeBV3.x = 100 and taskSpeedGO x = 400 give 100 + (400 -
        // 100) = 400.
        endV3 = new Vector3(taskSpeedGO.transform.position.x, beginV3.y, beginV3.z);
        overTakeBV3 = overTakeGo.transform.position;
        overTakeEV3 = new Vector3(overTakeBV3.x + (taskSpeedGO.transform.position.x - overTakeBV3.x), overTakeBV3.y, overTakeBV3.z);
        opposingBV3 = opposingTimeGo.transform.position;
        opposingEV3 = new Vector3(opposingBV3.x + (taskSpeedGO.transform.position.x - opposingBV3.x), opposingBV3.y, opposingBV3.z);
        UIManager.instance.hud = this;
        strakeTop.SetActive(false);
        // During the tutorial both control-mode hints stay hidden and no controller-change handler
        // is set.
        if (PlayerData.instance.newBie)
        {
            touchMode.SetActive(false);
            tiltMode.SetActive(false);
        }
        else
        {
            touchMode.SetActive(GameStateManager.controllerType == ControllerType.Touch);
            tiltMode.SetActive(GameStateManager.controllerType == ControllerType.GSensor);
            // Plain assignment replaces any handler already stored there; OnDestroy sets it back
            // to null.
            GameStateManager.onChangeControllerType = () =>
            {
                touchMode.SetActive(GameStateManager.controllerType == ControllerType.Touch);
                tiltMode.SetActive(GameStateManager.controllerType == ControllerType.GSensor);
            };
        }
    }

    void OnDestroy()
    {
        UIManager.instance.hud = null;
        GameStateManager.onChangeControllerType = null;
    }

    //专为游戏主界面进行
    private void ProcessTime()
    {
        // Called only from FixedUpdate while the game is Running. At ten seconds or more it resets
        // the text's look, unless an add/sub-time pop is playing, so that pop keeps its tint.
        float time = LevelManager.instance.time;
        if (time < 10.0f)
        {
            int wholeSeconds = (int)time;
            // Volume rises as time runs out: at 9.9 s it is 2 * (1 - 0.99) = 0.02, at 7.3 s it is
            // 0.54, and from 5 s down it is capped at 1. While the pause panel is open it is 0.
            SoundManger.instance.SetCountDownVolume(!_isPanelPauseActive ? Mathf.Min(1, 2 * (1.0f - time * 0.1f)) : 0);
            // The fraction rises during even seconds and falls during odd ones, so colour and
            // scale swing smoothly. At 8.3 s the blend is 0.3 and the scale 1.06; at 7.3 s it is 1
            // - 0.3 = 0.7 and the scale 1.14.
            if (wholeSeconds % 2 == 0)
            {
                txtTime.color = Color.Lerp(textOrangeColor, textRedColor, (time - wholeSeconds));
                txtTime.transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), textScaleVec, (time - wholeSeconds));
            }
            else
            {
                txtTime.color = Color.Lerp(textOrangeColor, textRedColor, 1 - (time - wholeSeconds));
                txtTime.transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), textScaleVec, 1 - (time - wholeSeconds));
            }
        }
        else
        {
            if (!playtimeAnimation)
            {
                txtTime.transform.localScale = new Vector3(1f, 1f, 1f);
                txtTime.color = new Color(0.9098039f, 0.654902f, 0.05882353f);
            }
        }
    }

    /// <summary>
    /// Time gains tint the text green; zero or negative changes tint it red. The scale pop to 1.2
    /// starts only if no pop is running. Scale goes back to 1 only through ProcessTime, once more
    /// than ten seconds remain.
    /// </summary>
    public void PlayAddOrSubTime(float time)
    {
        if (time > 0)
        {
            txtTime.color = Color.green;
        }
        else
        {
            txtTime.color = Color.red;
        }
        if (!playtimeAnimation)
        {
            iTween.ScaleTo(txtTime.gameObject, iTween.Hash(
                "scale", new Vector3(1.2f, 1.2f, 1.2f),
                "time", 0.3f,
                "oncomplete", "PlayAddOrSubEnd",
                "oncompletetarget", this.gameObject
            ));
            playtimeAnimation = true;
        }
    }

    /// <summary>
    /// Called by iTween by name through "oncomplete", so the string passed in PlayAddOrSubTime must
    /// match this method's name.
    /// </summary>
    private void PlayAddOrSubEnd()
    {
        playtimeAnimation = false;
    }

    
   
    //退出游戏按⻜
    void Update()
    {
        //Speed
        txtSpeed.text = Mathf.CeilToInt(BikeControlEx.instance.speedKmh) + "";

        // Best speed is stored as the rounded-up km/h, the same value shown on screen; 123.2
        // becomes 124.
        if (Mathf.CeilToInt(BikeControlEx.instance.speedKmh) > PlayerData.instance.maxSpeed)
        {
            PlayerData.instance.maxSpeed = Mathf.CeilToInt(BikeControlEx.instance.speedKmh);
        }

        // Called every frame with false, so the combo slider drains and the combo widget's slide
        // is checked without counting an overtake.
        PlayOverTakeCar(false);

        //金币收集处理
        for (int i = 0; i < _goldTransList.Count; i++)
        {
            Transform temp = _goldTransList[i];
            // A coin counts as arrived once it is higher than 30 units below the gold counter. Its
            // tween is stopped before despawning so the pooled object does not keep moving when it
            // is spawned again.
            if (temp.gameObject.activeSelf && temp.position.y > goldGO.transform.position.y - 30)
            {
                iTween.Stop(temp.gameObject);
                spawnPool.Despawn(temp);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Escape Level Scene");
            // Escape does nothing during the tutorial.
            if (!PlayerData.instance.newBie)
            {
                OnPause();
            }
        }

        // Revive timeline in scaled Time.time, so it stalls while timeScale is 0. From 0 to 5 s
        // the bar shrinks from 313 to 0 wide (156.5 at 2.5 s). From 5 to 8 s it stays empty, and
        // after 8 s the settlement is queued.
        if (_state == HUDState.ReviveTick)
        {
            float t = Time.time - _reviveStartTick;
            if (t < 5)
            {
                float percent = t / 5;
                reciprocalBar.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(313, 29), new Vector2(0, 29), percent);
            }
            if (t > 8)    //8秒后,忙活的广告也该结束了
            {
                _state = HUDState.ShowSettlement;
            }
        }
        else if (_state == HUDState.ShowSettlement)
        {
            // OnEnd already sets the state to Default and starts the settlement coroutine, so this
            // branch runs only once per game over.
            OnEnd();
            _state = HUDState.Default;
        }
    }

    void FixedUpdate()
    {
        // Time effects stop while paused or finished, because OnPause sets the state to Finished.
        if (GameStateManager.state != GameState.Running)
        {
            return;
        }

        ProcessTime();
    }

    public void PlayGoSound()
    {
        if(GameStateManager.enableSound && goSound != null)
        {
            goSound.Play();
        }
    }

    /// <summary>
    /// 更新进度
    /// </summary>
    /// <param name="percent"></param>
    public void UpdateCursor(float percent)
    {
        // Maps a 0..1 fraction onto -endPosX..+endPosX. With endPosX = 300 and percent 0.25 the
        // result is -300 + 0.25 * 600 = -150. A fraction of 0 or less leaves the cursor where it
        // is.
        if (percent > 0)
        {
            float endPosX = endFlag.anchoredPosition.x;

            cursor.anchoredPosition = new Vector2(-endPosX + percent * (endPosX * 2), cursor.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Worked values: 0.5 maps to 0, 0.25 maps to -174.5 and 1 maps to 349.
    /// </summary>
    private Vector3 PercentToPosition(float percent)
    {
        //fake value
        // Flag positions use a fixed range from -349 to +349, not endFlag, so they only line up
        // with the cursor when endFlag sits at x = 349.
        return new Vector3(-349 + (percent * (698)), cursor.anchoredPosition.y, 0);
    }

    /// <summary>
    /// Adds one flag per stage fraction. Every flag except the last is tinted green, and the last
    /// keeps the prefab's colour. With null stages only the bar's visibility changes. Repeated
    /// calls append more flags to _imgFlags.
    /// </summary>
    public void InitProgress(bool visible, List<float> stages = null)
    {
        progressBar.SetActive(visible);

        if (stages != null)
        {
            for (int i = 0; i < stages.Count; i++)
            {
                Transform inst = GameObject.Instantiate<Transform>(progressFlag);
                inst.SetParent(progressBar.transform);
                // Position and scale are set after SetParent, because reparenting keeps world
                // placement by default and can leave the local values changed.
                inst.GetComponent<RectTransform>().localPosition = PercentToPosition(stages[i]);
                inst.GetComponent<RectTransform>().localScale = Vector3.one;
                if (i != (stages.Count - 1))
                {
                    inst.GetComponent<Image>().color = Color.green;
                }
                _imgFlags.Add(inst.GetComponent<Image>());
            }
        }
    }
    /// <summary>
    /// 显示超车引导
    /// </summary>
    public void ShowGuideOverTake()
    {
        Debug.Log("ShowGuideOverTake");
        guideOvertake.SetActive(true);
    }

    /// <summary>
    /// 完成一个Stage，插红旗和播放过关文本
    /// </summary>
    /// <param name="stageIndex">Cur stage</param>
    public void RefreshFlag(int stageIndex)
    {
        // Flags below stageIndex get flagOn, the rest get flagOff. For example, stageIndex 2 turns
        // on flags 0 and 1.
        for (int i = 0; i < _imgFlags.Count; i++)
        {
            if (i < stageIndex)
            {
                _imgFlags[i].sprite = flagOn;
            }
            else
            {
                _imgFlags[i].sprite = flagOff;
            }
        }
        // 播发时间条加进度条.....
        Vector3 beginV3 = new Vector3(txtAddCurLevelTime.transform.position.x, txtExtraLabel.transform.position.y, txtAddCurLevelTime.transform.position.z);
        // The "+Ns" bonus label grows to 1.3 and rises to txtExtraLabel's height over one second.
        // Its completion starts the fade in PlayAddCurLevelTimeEnd.
        txtAddCurLevelTime.gameObject.SetActive(true);
        txtAddCurLevelTime.text = string.Format("+ {0}s", curLevel.passTime);
        iTween.ScaleTo(txtAddCurLevelTime.gameObject, iTween.Hash("scale", new Vector3(1.3f, 1.3f, 1.3f), "time", 1f));
        iTween.MoveTo(txtAddCurLevelTime.gameObject, iTween.Hash(
             "position", beginV3,
             "time", 1f,
             "oncomplete", "PlayAddCurLevelTimeEnd",
             "oncompletetarget", this.gameObject
                ));
    }

    public void PlayAddCurLevelTimeEnd()
    {
        // Ticks every 0.1 s of scaled time, so the fade freezes while timeScale is 0.
        InvokeRepeating("PlayAddCurLevelTimeFadeout", 0, 0.1f);
    }

    public void PlayAddCurLevelTimeFadeout()
    {
        // Alpha drops by 0.1 on nine ticks, from 1 to about 0.1. On the tenth tick the label is
        // hidden and reset: it moves 200 units down, scale goes back to 1, alpha to 1 and the
        // counter to 10, ready for the next RefreshFlag.
        _fadeoutTime--;
        if (_fadeoutTime == 0)
        {
            txtAddCurLevelTime.gameObject.SetActive(false);
            txtAddCurLevelTime.transform.position = new Vector3(txtAddCurLevelTime.transform.position.x, txtAddCurLevelTime.transform.position.y - 200, txtAddCurLevelTime.transform.position.z);
            txtAddCurLevelTime.transform.localScale = new Vector3(1f, 1f, 1f);
            CancelInvoke("PlayAddCurLevelTimeFadeout");
            _fadeoutTime = 10;
            Color c2 = txtAddCurLevelTime.GetComponent<Text>().color;
            c2.a = 1;
            txtAddCurLevelTime.GetComponent<Text>().color = c2;
            return;
        }
        Color c = txtAddCurLevelTime.GetComponent<Text>().color;
        c.a = Mathf.MoveTowards(c.a, 0, 0.1f);
        txtAddCurLevelTime.GetComponent<Text>().color = c;
    }

    public void ShowExtraInfo(bool visible, string content)
    {
        txtExtraLabel.gameObject.SetActive(visible);
        txtExtraLabel.text = content;
    }

    public void ShowTaskSpeed(bool visible, int taskSpeed)
    {
        taskSpeedGO.SetActive(visible);
        this.txtTaskSpeed.text = taskSpeed + "KM/H";
    }

    /// <summary>
    /// When the target speed has been reached, only visibility changes. Otherwise the widget slides
    /// out to endV3 while time remains and back to beginV3 at zero. The slide lasts 50 frames of
    /// the current frame time, for example about 0.83 s at 60 fps. The text is rounded to one
    /// decimal, so 3.46 shows as 3.5.
    /// </summary>
    public void ShowSpeedTime(bool visible, float speedTime, bool isRearchSpeed)
    {
        if (isRearchSpeed)
        {
            speedTimeGO.SetActive(visible);
        }
        else
        {
            if (!HighSpeedAnimation)
            {
                if (speedTime > 0)
                {
                    iTween.MoveTo(speedTimeGO.gameObject, iTween.Hash(
                        "position", endV3,
                        "time", Time.deltaTime * 50,
                        "oncomplete", "ShowSpeedTimeEnd",
                        "oncompletetarget", this.gameObject
                    ));
                    HighSpeedAnimation = true;
                }
                else
                {
                    iTween.MoveTo(speedTimeGO.gameObject, iTween.Hash(
                       "position", beginV3,
                       "time", Time.deltaTime * 50,
                       "oncomplete", "ShowSpeedTimeEnd",
                       "oncompletetarget", this.gameObject
                     ));
                    HighSpeedAnimation = true;
                }
            }
            
            speedTimeGO.SetActive(visible);
        }
        txtSpeedTime.text = Math.Round(speedTime, 1) + "";
        speedRearchGO.SetActive(isRearchSpeed);
    }
    public void ShowOpposingTime(float opposingTime)
    {
        // Same slide pattern as ShowSpeedTime: out to opposingEV3 while time remains, back to
        // opposingBV3 at zero, with one move at a time.
        if (!OpposingAnimation)
        {
            if (opposingTime > 0)
            {
                iTween.MoveTo(opposingTimeGo.gameObject, iTween.Hash(
                    "position", opposingEV3,
                    "time", Time.deltaTime * 50,
                    "oncomplete", "ShowOpposingTimeEnd",
                    "oncompletetarget", this.gameObject
                ));
                OpposingAnimation = true;
            }
            else
            {
                iTween.MoveTo(opposingTimeGo.gameObject, iTween.Hash(
                   "position", opposingBV3,
                   "time", Time.deltaTime * 50,
                   "oncomplete", "ShowOpposingTimeEnd",
                   "oncompletetarget", this.gameObject
                 ));
                OpposingAnimation = true;
            }
        }
        txtOpposingTime.text = Math.Round(opposingTime, 1) + "";
    }

    public void ShowOpposingTimeEnd()
    {
        OpposingAnimation = false;
    }

    public void ShowSpeedTimeEnd()
    {
        HighSpeedAnimation = false;
    }

    public void ShowDistance(bool visible, float distance)
    {
        distanceGO.SetActive(visible);
        // Shown to two decimals, so 1.2345 shows as 1.23.
        txtDistance.text = Math.Round(distance, 2) + "";
    }
    public void ShowScore(float score)
    {
        // The cast drops the fraction, so 99.9 shows as 99.
        txtScore.text = (int)score + "";
    }

    public void ShowRemainTime(bool visible, float leftTime)
    {
        remainTimeGO.SetActive(visible);
        // F1 formatting always shows one decimal, so 7 shows as "7.0".
        txtTime.text = string.Format("{0:F1}", leftTime);
    }

    public void ShowBestDistance(bool visible, float bestDistance)
    {
        bestDistanceGO.SetActive(visible);
        txtBestDistance.text = "" + bestDistance + " KM";
    }

    public void ShowLevelInfo(bool visible, int level)
    {
        levelInfoGO.SetActive(visible);
        txtLevelInfo.text = level.ToString();
    }

    /// <summary>
    /// 在任务提示之后显示进度条
    /// </summary>
    public void ShowProgressPanel()
    {
        LevelInfo level = LevelManager.instance.curLevel;
        // The stage progress panel is shown only for level types other than Endless and TimeTrial.
        if ((curLevel.levelType != LevelType.Endless) && (curLevel.levelType != LevelType.TimeTrial))
        {
            infoProgressGo.SetActive(true);
        }
        // For groups above 15 with a banner available, the header is hidden and a top banner is
        // shown. HidePausePanel keeps that banner for those groups.
        if (level.group > 15 && AdManager.instance.curAd.HasBanner())
        {
            //整体抬高progressHeader.SetActive(false)
            progressHeader.SetActive(false);
            AdManager.instance.curAd.ShowBanner(AlneNorAd.TOP, AlneNorAd.PAGE_MAIN);
        }
    }

    /// <summary>
    /// 显示任务提示
    /// </summary>
    public void ShowQuestTip()
    {
        questTipGo.SetActive(true);
        // Scaled-time timeline: after 6 s the tip plays its "Hide" trigger, and 1 s later the
        // progress panel appears, so a pause makes it longer.
        StartCoroutine(OnHideQuestTip());
    }

    private IEnumerator OnHideQuestTip()
    {
        Debug.Log("OnHideQuestTip");
        yield return new WaitForSeconds(6f);
        questTipGo.GetComponent<AnimationTools>().Trigger("Hide");
        yield return new WaitForSeconds(1);
        ShowProgressPanel();
    }

    /*
     * Buttons
     * */

    [ComBind]
    public void OnPause()
    {
        // Calls a static method through Unity's Android Java bridge with argument 2; it runs even
        // if the game is already Finished. GameOver makes the same call with 7 and OnPlayVideo
        // with 1.
        new AndroidJavaObject("com.garrara.caichedazz.vivo.MyUtils").CallStatic("adkaiguankongzhi", new object[] { 2 });
        // Setting the state to Finished makes a second pause call do nothing and stops
        // ProcessTime. timeScale 0 freezes the scaled-time coroutines in this class until
        // OnContinue.
        if (GameStateManager.state != GameState.Finished)
        {
            SoundManger.instance.PlayCountDownSound(false);
            AdManager.instance.ShowInterstitial(AlneNorAd.PAGE_PAUSE);
            AdManager.instance.curAd.ShowBanner(AlneNorAd.TOP, AlneNorAd.PAGE_PAUSE);
            ShowNative();
            Time.timeScale = 0f;
            pausePanel.gameObject.SetActive(true);
            _isPanelPauseActive = true;
            GameStateManager.state = GameState.Finished;
        }
    }
    /// <summary>
    /// 显示.打开原生插屏
    /// </summary>
    public void ShowNative()
    {
        // Only logs; no ad is shown from here.
        Debug.Log("ShowNative");
    }

    public void OnPauseShown()
    {
        
    }

    /// <summary>
    /// 退出到车库
    /// </summary>
    [ComBind]
    public void BackToEntryScene()
    {

        PlayerData.instance.UseFreeBike = false;
        // Leaving during a lucky task ends it: the next one opens four hours from now in UTC, and
        // its level, motor and multiplier go back to 0, 0 and 1.
        if (PlayerData.instance.onLuckyTask)
        {
            PlayerData.instance.onLuckyTask = false;
            PlayerData.instance.luckyTaskTime = System.DateTime.UtcNow.AddHours(4);
            PlayerData.instance.luckyLevelId = 0;
            PlayerData.instance.luckyMotorId = 0;
            PlayerData.instance.luckyMultiple = 1;
        }
        // Hiding the panel sets timeScale back to 1 before the scene load. timeScale is global and
        // would otherwise stay 0 in the garage scene.
        if (_isPanelPauseActive)
        {
            HidePausePanel();
        }
        UIController.controlState = UIControlState.Main;
        AdManager.instance.curAd.HideBanner();
        AdManager.instance.curAd.HideNative();
        SceneManager.LoadScene("StartGarage");
    }

    /// <summary>
    /// 继续游戏
    /// </summary>
    [ComBind]
    public void OnContinue()
    {
        // HidePausePanel runs first so timeScale is 1 and the countdown starts again from 3. The
        // countdown waits in real time, so it does not depend on timeScale.
        HidePausePanel();
        StartCoroutine(StartCountdownAndRun(1f, true));
    }

    public void HidePausePanel()
    {
        AdManager.instance.curAd.HideNative();
        // Banners are hidden only for groups of 15 or less; later groups keep the in-race banner
        // that ShowProgressPanel opened.
        if (LevelManager.instance.curLevel.group <= 15)
        {
            AdManager.instance.curAd.HideBanner();
        }
        pausePanel.GetComponent<AnimationTools>().Trigger("Hide");
        Time.timeScale = 1.0f;
        _isPanelPauseActive = false;
        _countDownTime = 3;
    }

    private IEnumerator StartCountdownAndRun(float waitTime, bool ignoreTimeScale)
    {
        while (true)
        {
            // With a start of 3, ShowCountDown gets 3, 2, 1, 0 and then -1, and the loop stops
            // after showing -1. That is five calls and four waits, about 4 s with waitTime 1.
            LevelManager.instance.ShowCountDown(_countDownTime);
            if (_countDownTime < 0)
            {
                break;
            }
            _countDownTime--;
            if (ignoreTimeScale)
            {
                // A busy-wait on realtimeSinceStartup still advances when timeScale is 0, unlike
                // WaitForSeconds.
                var start = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup < start + waitTime)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(waitTime);
            }
        }
        Time.timeScale = 1.0f;
        GameStateManager.state = GameState.Running;
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            // Sending the app to the background during a run opens the pause panel; on return only
            // the banner and native ad are hidden.
            if (GameStateManager.state == GameState.Running)
            {
                OnPause();
            }
        }
        else
        {
            AdManager.instance.curAd.HideBanner();
            AdManager.instance.curAd.HideNative();
        }
    }

    /// <param name="crash">是否因撞车结束</param>
    public void GameOver(bool crash = false)
    {
        Debug.Log("GameOverGameOverGameOverGameOver");
        new AndroidJavaObject("com.garrara.caichedazz.vivo.MyUtils").CallStatic("adkaiguankongzhi", new object[] { 7 });
        // A crash outside Endless levels skips the game-over panel: CrashRevive resets the bike
        // after 3.2 s, takes away 3 s and uses no revive.
        if (crash && curLevel.levelType != LevelType.Endless)
        {
            StartCoroutine(CrashRevive());
            return;
        }
        ShowWind(false);
        int life;
        // The life limit comes from whichever bike is in use, checked in this order: tutorial or
        // tutorial purchase, free bike, lucky-task motor, then the current vehicle config.
        // addMotorLife is added in each case.
        if (PlayerData.instance.newBie || PlayerData.instance.newBieBuyMotor)
        {
            life = VehicleManager.instance.GetNewBieVehicleInfo().life + PlayerData.instance.addMotorLife;
        }
        else if (PlayerData.instance.UseFreeBike)
        {
            life = VehicleManager.instance.GetFreeVehicleInfo().life + PlayerData.instance.addMotorLife;
        }
        else if (PlayerData.instance.onLuckyTask)
        {
            life = VehicleManager.instance.GetVehicleInfo(PlayerData.instance.luckyMotorId).life + PlayerData.instance.addMotorLife;
        }
        else
        {
            life = BikeControlEx.instance._curVehicleCfg.life + PlayerData.instance.addMotorLife;
        }
        // For example, base life 2 plus addMotorLife 1 gives 3, so after three revives the next
        // game over goes straight to the settlement.
        if (PlayerData.instance.reviveCount >= life)  //没有复活了，就结算
        {
            StartCoroutine(ShowSettlement(false));
            return;
        }
        if (curLevel.levelType == LevelType.LimitSpeed)
        {
            // On a LimitSpeed level, a bike already past the level distance goes to the settlement
            // instead of the revive offer.
            if (BikeControlEx.instance.position.z >= curLevel.distance)   //到目的地无码啊
            {
                StartCoroutine(ShowSettlement(false));
                return;
            }
            _reviveTime = 5;
            StartCoroutine(InnerGameOver(crash));
        }
        else {
            _reviveTime = 5;
            StartCoroutine(InnerGameOver(crash));
        }
    }
    /// <summary>
    /// 游戏结束，进入复活环节
    /// </summary>
    /// <returns></returns>
    private IEnumerator InnerGameOver(bool crash)
    {
        Debug.Log("InnerGameOver");
        if (crash)
        {
            // A crash waits one second before the panel opens; other game overs wait one frame.
            yield return new WaitForSeconds(1);
        }
        else
        {
            yield return null;
        }
        effect.gameObject.SetActive(false);
        // The diamond price is 2n + 1 for n diamond revives already used: 1, 3, 5 and so on.
        // BuyDiamond charges the same amount.
        txtDiamond.text = 2 * PlayerData.instance.diamondReviveCount + 1 + "";
        // The video button appears only when a main-page video ad is available and the player has
        // not bought ad removal.
        playVideoBtn.SetActive(AdManager.instance.curAd.HasVideo(AlneNorAd.PAGE_MAIN) && !PlayerData.instance.noAds);
        gameOverPanel.gameObject.SetActive(true);
        _curmoveSpeed = BikeControlEx.instance.GetCurMoveSpeed(txtSpeed.text);
        // Crash and non-crash endings use different Language text ids for the title.
        txtGameOverTitle.text = (crash) ? Language.instance.GetText(50) : Language.instance.GetText(22);
        int life;
        // Unlike the check in GameOver, the life count shown here subtracts diamondReviveCount and
        // not reviveCount.
        if (PlayerData.instance.newBie || PlayerData.instance.newBieBuyMotor)
        {
            life = VehicleManager.instance.GetNewBieVehicleInfo().life + PlayerData.instance.addMotorLife - PlayerData.instance.diamondReviveCount;
        }
        else if (PlayerData.instance.UseFreeBike)
        {
            life = VehicleManager.instance.GetFreeVehicleInfo().life + PlayerData.instance.addMotorLife - PlayerData.instance.diamondReviveCount;
        }
        else if (PlayerData.instance.onLuckyTask)
        {
            life = VehicleManager.instance.GetVehicleInfo(PlayerData.instance.luckyMotorId).life + PlayerData.instance.addMotorLife - PlayerData.instance.diamondReviveCount;
        }
        else
        {
            life = BikeControlEx.instance._curVehicleCfg.life + PlayerData.instance.addMotorLife - PlayerData.instance.diamondReviveCount;
        }
        txtGameOverLife.text = life + "";
        // Hands control to Update, which runs the revive bar and later the settlement.
        _reviveStartTick = Time.time;
        _state = HUDState.ReviveTick;
    }

    /// <summary>
    /// Video revive. It is ignored once the settlement is queued, and it sets the state to Default
    /// so Update stops the revive countdown. The revive is counted only when new MyTween().mfy1 is
    /// true, but the bike is reset either way at the speed saved in InnerGameOver.
    /// </summary>
    [ComBind]
    public void OnPlayVideo()
    {
        new AndroidJavaObject("com.garrara.caichedazz.vivo.MyUtils").CallStatic("adkaiguankongzhi", new object[] { 1 });
        Debug.Log("OnPlayVideoHUD,123456");
        if (_state == HUDState.ShowSettlement)
        {
            Debug.Log("OnPlayVideoHUD,1234567");
            return;
        }
        _state = HUDState.Default;
        StopCoroutine(InnerGameOver(BikeControlEx.instance.crash));
        gameOverPanel.GetComponent<AnimationTools>().Trigger("Hide");
        Debug.Log("OnPlayVideoHUD,12345678");
        if (new MyTween().mfy1)
        {

            PlayerData.instance.totalContinues++;
            PlayerData.instance.reviveCount++;
        }

        _reviveTime = 0;
        StartCoroutine(DelayReset(_curmoveSpeed));
    }

    /// <summary>
    /// The state goes to Default before the purchase check, so the revive countdown stops even when
    /// BuyDiamond opens the diamond store instead of reviving.
    /// </summary>
    [ComBind]
    public void OnPlayDiamond()
    {
        if (_state == HUDState.ShowSettlement)
        {
            return;
        }
        _state = HUDState.Default;
        BuyDiamond();
    }

    public void BuyDiamond()
    {
        Debug.Log("BuyDiamond HUD");
        // With enough diamonds, 2n + 1 are spent and every revive counter goes up. Otherwise the
        // store is asked for an offer covering the shortfall. For example, with one prior diamond
        // revive the price is 3; holding 2 diamonds gives iapCount 1.
        if (PlayerData.instance.diamond >= 2 * PlayerData.instance.diamondReviveCount + 1)
        {
            //关闭购买钻石弹窗
            PlayerData.instance.hudIsBuyingDiamond = false;

            PlayerData.instance.diamond -= (2 * PlayerData.instance.diamondReviveCount + 1);

            PlayerData.instance.totalContinues++;
            PlayerData.instance.reviveCount++;
            PlayerData.instance.diamondReviveCount++;
            _reviveTime = 0;
            StopCoroutine(InnerGameOver(BikeControlEx.instance.crash));
            gameOverPanel.GetComponent<AnimationTools>().Trigger("Hide");
            StartCoroutine(DelayReset(_curmoveSpeed));
        }
        else
        {
            //打开购买钻石弹窗
            PlayerData.instance.hudIsBuyingDiamond = true;
            int iapCount = 2 * PlayerData.instance.diamondReviveCount + 1 - PlayerData.instance.diamond;
            IapInfo iapInfo = IapManager.instance.GetIapInfoWithNeedDiamond(iapCount);
            IapManager.instance.InPurchasing(iapInfo);
        }

    }


    /// <summary>
    /// 结束
    /// </summary>
    [ComBind]
    public void OnEnd()
    {
        Debug.Log("HUD,OnEnd,WWindow");
        // Reached from Update after the revive countdown or from a button. It hides the game-over
        // panel and shows the settlement as a loss.
        _state = HUDState.Default;
        gameOverPanel.GetComponent<AnimationTools>().Trigger("Hide");
        StartCoroutine(ShowSettlement(false));
    }

    public void OnReset()
    {
        // The free-bike flag is cleared before the check. During a lucky task the method returns
        // without hiding the pause panel or resetting the level.
        PlayerData.instance.UseFreeBike = false;
        if (PlayerData.instance.onLuckyTask)
        {
            return;
        }
        HidePausePanel();
        LevelManager.instance.ResetLevel();
    }

    public LevelInfo curLevel
    {
        get
        {
            return LevelManager.instance.curLevel;
        }
    }

    private bool _rating = false;

    /// <summary>
    /// Each call in this class passes false, so level types other than Gold, Endless and TimeTrial
    /// get 0 gold. The one-second wait is in scaled time.
    /// </summary>
    private IEnumerator ShowSettlement(bool bWin)
    {
        _rating = false;
        yield return new WaitForSeconds(1f);
        int gold;
        if (curLevel.levelType == LevelType.Gold)
        {
            gold = LevelManager.instance.goldCollection;
        }
        else if (curLevel.levelType == LevelType.Endless || curLevel.levelType == LevelType.TimeTrial)
        {
            // 100 gold per kilometre, truncated: posZ 2500 gives 2.5 km and 250 gold.
            gold = (int)((BikeControlEx.instance.posZ / 1000f) * 100f);
        }
        else
        {
            gold = bWin ? curLevel.prize : 0;
        }
        settlement.Show(bWin, gold, BikeControlEx.instance.posZ / 1000f, LevelManager.instance.totalTime, _totalOverTakeNum, LevelManager.instance._totalSpeedTime, LevelManager.instance._totalOppositeDirectionTime, LevelManager.instance.totalScore);
    }

    /// <summary>
    /// 停止一切物理效果，将车辆强制设置到默认参数
    /// </summary>
    private IEnumerator DelayReset(float curmoveSpeed)
    {
        // The camera resets at once and the bike one second later. Non-Endless levels get the
        // saved speed back plus 15 s; Endless restarts at speed 8.
        BikeControlEx.instance.ResetCamera();
        yield return new WaitForSeconds(1);
        if (curLevel.levelType != LevelType.Endless)
        {
            BikeControlEx.instance.Reset(curmoveSpeed);
            LevelManager.instance.AddTime(15);
        }
        else
        {
            BikeControlEx.instance.Reset(8);
        }
    }

    private IEnumerator CrashRevive()
    {
        // Crash recovery without the game-over panel: after 3.2 s the crash image and wind are
        // hidden, 3 s are taken off the clock and the bike restarts at speed 8.
        yield return new WaitForSeconds(3.2f);
        effect.gameObject.SetActive(false);
        ShowWind(false);
        LevelManager.instance.AddTime(-3);
        BikeControlEx.instance.Reset(8);
    }

    public void PlayCrashEffect()
    {
        effect.gameObject.SetActive(true);
        // The int overload of Random.Range leaves out the upper bound, so any of the crash sprites
        // can be picked.
        int index = UnityEngine.Random.Range(0, crashSprites.Length);
        effect.sprite = crashSprites[index];
    }

    public void PlayOverTakeCar(bool overtake)
    {
        // Each overtake raises the combo and the run total, refills the slider to 1 and scores by
        // the current combo.
        if (overtake)
        {
            _overtakeCarCount++;
            _totalOverTakeNum++;
            sliderOverTakeTime.value = 1;
            LevelManager.instance.AddOverTakeScore(_overtakeCarCount);
        }
        txtOverTakeCount.text = "Combo  X  " + _overtakeCarCount;
        // Drains 1/5 of the slider per second of frame time, so a full slider empties in 5 s with
        // no new overtake. For example, three overtakes within that window show "Combo  X  3".
        sliderOverTakeTime.value = Mathf.MoveTowards(sliderOverTakeTime.value, 0, Time.deltaTime / 5);
        // MoveTowards lands exactly on 0, so this equality check resets the combo.
        if (sliderOverTakeTime.value == 0)
        {
            _overtakeCarCount = 0;
        }

        if (!OverTakeAnimation)
        {
            //爽啊，直接过车
            if (_overtakeCarCount > 1)
            {
                iTween.MoveTo(overTakeGo.gameObject, iTween.Hash(
                    "position", overTakeEV3,
                    "time", Time.deltaTime * 50,
                    "oncomplete", "PlayOverTakeCarEnd",
                    "oncompletetarget", this.gameObject
                ));
                OverTakeAnimation = true;
            }
            else
            {
                iTween.MoveTo(overTakeGo.gameObject, iTween.Hash(
                   "position", overTakeBV3,
                   "time", Time.deltaTime * 50,
                   "oncomplete", "PlayOverTakeCarEnd",
                   "oncompletetarget", this.gameObject
                 ));
                OverTakeAnimation = true;
            }
        }
    }

    public void PlayOverTakeCarEnd()
    {
        OverTakeAnimation = false;
    }

    public void PlayFloatEffect(bool isRight)
    {
        SoundManger.instance.PlayOvertakeSound();
        string value = string.Empty;
        // On timed levels every fifth combo step adds 2 s and other steps add 0.1 s. In Endless
        // the text shows combo × 100 up to _maxOvertakeScore, for example 400 for a combo of 4. It
        // is text only; nothing is added here.
        if (curLevel.levelType != LevelType.Endless)
        {

            if (_overtakeCarCount % 5 == 0)
            {
                value = "+ 2s";
                LevelManager.instance.AddTime(2);
            }
            else
            {
                value = "+ 0.1s";
                LevelManager.instance.AddTime(0.1f);

            }
        }
        else
        {
            value = "+ " + Mathf.Min(LevelManager.instance._maxOvertakeScore, _overtakeCarCount * 100f);
        }
        // The float appears at 40% of screen width when isRight is true and at 60% otherwise, at
        // 40% of screen height.
        Vector3 screenPos = new Vector3(isRight ? Screen.width * 0.4f : Screen.width * 0.6f, 0.4f * Screen.height, 0);
        Debug.Log("screenPos:" + screenPos);
        screenPos.z = 0.0f;
        floatManager.ShowDamage(screenPos, value);
    }

    public void PlayGoldEffect(Vector3 startPoint)
    {
        Debug.Log("PlayGoldEffect");
        // A pooled coin flies to the gold counter over 2 s, and Update despawns it when it
        // arrives. The counter text updates at once, and the label scales up to 1.5 and then snaps
        // back to 1 in ScaleComplete.
        Transform inst = spawnPool.Spawn("GoldEffect", startPoint, Quaternion.identity);
        inst.position = startPoint;
        Hashtable ht = new Hashtable();
        ht.Add("position", goldGO.transform.position);
        ht.Add("time", 2f);
        iTween.MoveTo(inst.gameObject, ht);
        _goldTransList.Add(inst);
        txtGold.text = "" + LevelManager.instance.goldCollection;
        ht.Clear();

        ht.Add("scale", new Vector3(1.5f, 1.5f, 1.5f));
        ht.Add("time", 1.5f);
        ht.Add("oncompletetarget", this.gameObject);
        ht.Add("oncomplete", "ScaleComplete");
        iTween.ScaleTo(txtGold.gameObject, ht);
    }

    private void ScaleComplete()
    {
        txtGold.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    void PlayFloatComplete()
    {
        txtFloat.gameObject.SetActive(false);
    }

    private void PlayAddScoreComplete()
    {
        txtAddScore.gameObject.SetActive(false);
    }

    private void FlyGoldUpdate(Transform trans)
    {

    }

    public void ShowWind(bool active)
    {
        windGo.SetActive(active);
    }

    public void StartNewBie(Action onEnd)
    {
        uiNewBiew.gameObject.SetActive(true);
        uiNewBiew.onEnd = onEnd;
    }

    public void OnApplicationFocus(bool focus)
    {
        // When the app regains focus while a rating is pending (OnRate left for the store page),
        // 500 gold is awarded and the prompt is turned off.
        if (focus && _rating)
        {
            // _rating is cleared first, so only the first focus return after OnRate gives the 500
            // gold.
            _rating = false;
            rateGO.gameObject.SetActive(false);
            PlayerData.instance.gold += 500;
            PlayerData.instance.canRate = false;
        }
    }

    [ComBind]
    public void OnRate()
    {
        _rating = true;
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
    /// <summary>
    /// Closing the prompt turns rating off without a reward and removes the input block behind the
    /// panel.
    /// </summary>
    [ComBind]
    public void OnCloseRate()
    {
        PlayerData.instance.canRate = false;
        ControlBGisActive(false);
        rateGO.MoveOut(0.0f, true);
        _rating = false;
    }

    /// <summary>
    /// 一盘游戏的结束的时候彩蛋评价
    /// </summary>
    /// <param name="bVisible"></param>
    public void ShowRate(bool bVisible)
    {
        // Turns on the input block behind the panel, then slides the rating panel in.
        txtRateMes.text = Language.instance.GetText(67);
        ControlBGisActive(true);
        rateGO.MoveIn(0.1f, true, true);
    }

    /// <summary>
    /// 关闭过车引导
    /// </summary>
    public void CloseGuideOverTake()
    {
        // Records that the overtake guide has been seen.
        PlayerData.instance.guideOverTake = true;
        guideOvertake.gameObject.SetActive(false);
    }

    public void ControlBGisActive(bool isAct)
    {
        // Switching raycastTarget decides whether the background catches taps meant for controls
        // behind the rating panel.
        backGround.GetComponent<Image>().raycastTarget = isAct;
        backGround.isActive = isAct;
    }

    public void OpenSettingPanel()
    {
        // The flag is set before the native ad is hidden; the options window is then opened by
        // name through UIManagerT.
        PlayerData.instance.hudShowNative = true;
        AdManager.instance.curAd.HideNative();
        TSingleton<UIManagerT>.Singleton.ShowWindow("OptionsWindowPanel", new UnityEngine.Object[0]);
    }
}
