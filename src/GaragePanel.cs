/*
 * Drives the garage screen: browsing vehicles by id, buying or unlocking them, upgrading their
 * three attributes and switching between the panel's tabs. Start picks the first tab and the
 * vehicle to show from player flags, then calls Refresh, which fills the texts, bars and lock
 * state for one id and reapplies the current tab. OnBuy, OnLevelUp and the browse buttons change
 * PlayerData and then call Refresh again so the screen matches the saved state. The static
 * garagePanelType is shared state: Refresh and FixedUpdate read it, and ChangeGaragePanelType
 * writes it. The 3D preview model is swapped separately through LoadMotor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ClientCore;
using CodeStage.AntiCheat.ObscuredTypes;

public class GaragePanel : MonoBehaviour
{
    /// <summary>
    /// Id of the vehicle being shown; ids run from 1 up to the vehicle count, and Refresh only
    /// changes it when the config for the new id exists.
    /// </summary>
    public int _curId = 1;
    public AudioSource leveupSound;
    public AudioSource unlockSound;
    public AudioSource clickSound;
    public Transform leveupEffect;
    public UnityEngine.UI.Text txtName;
    public UnityEngine.UI.Text txtPrice;
    public UnityEngine.UI.Text txtNeedLevel;
    public UnityEngine.UI.Text txtNoviceTip;
    public UnityEngine.UI.Text txtLife;
    public UIEnergyBar[] attrBars;
    public VehicleUpgradeItem[] upgradeItems;

    public GameObject guideUpAttribute;
    public GameObject guideBuyMotor;
    public GameObject guideChangeGarageType;
    public UnityEngine.UI.Text txtGuidePrice;
    public GameObject noviceObj;
    public GameObject btnBuy;
    public GameObject btnUse;
    public GameObject lockPanel;
    public GameObject levelUpPanel;
    public GameObject bikePanel;
    public GameObject ignoreEventBg;
    public UnityEngine.UI.Button btnPlay;
    public GameObject btnBuyDot;
    public GameObject upDot;
    public GameObject bikeDot;
    public GameObject gloveDot;

    public Sprite[] vehicleSprites;
    public GameObject[] typeHighLight;

    /// <summary>
    /// Flat gold charge for the guided attribute upgrade; a player holding less is charged 80% of
    /// their gold instead.
    /// </summary>
    private int guidePrice = 1000;
    private const int FREE_COIN_GOLD = 200;

    /// <summary>
    /// Vehicles with these two ids are sold through in-app purchases rather than for gold, in both
    /// Refresh and OnBuy.
    /// </summary>
    private int carfive = 5;
    private int carten = 10;

    public static GaragePanelType garagePanelType { get; set; }
    /// <summary>
    /// False while the shown vehicle is not owned, which hides the upgrade dot in FixedUpdate.
    /// </summary>
    private bool _haveCurBike = true;
    VehicleCfgInfo _curVehicleCfg;
    private VehicleInfo _curVehicle;
    public MultiImageButton btnPrev;
    public MultiImageButton btnNext;
    private GameObject _curMotor;
    /// <summary>
    /// Set in Awake by the first panel to wake; a later instance does not replace it.
    /// </summary>
    static GaragePanel _instance;
    public static GaragePanel instance { get { return _instance; } }

    /// <summary>
    /// Purchase entry for vehicle 5 or 10, picked in Refresh and used by OnBuy, so OnBuy depends on
    /// Refresh having run for the current id.
    /// </summary>
    IapInfo carIapInfo;

    /// <summary>
    /// Normalized horizontal scroll positions for the bike list, indexed by vehicle id; filled once
    /// by SetCarPositions.
    /// </summary>
    private List<float> carPositions;

    void Awake()
    {
        if (_instance == null)
            _instance = this;
    }

    Xophiix.DeformVignette _deform;

    // Use this for initialization
    void Start()
    {

        // Needs an object tagged EffectCamera with the vignette component, otherwise Start fails
        // here.
        _deform = GameObject.FindGameObjectWithTag("EffectCamera").GetComponent<Xophiix.DeformVignette>();

        SetCarPositions();

        //引导到属性升级面板
        if (PlayerData.instance.guideToUpAttribute)
        {
            // Guided attribute upgrade: show the guide price, open the attribute tab and focus the
            // vignette on the upgrade button.
            guideUpAttribute.SetActive(true);
            if (PlayerData.instance.gold >= guidePrice)
            {
                txtGuidePrice.text = string.Empty + guidePrice;
            }
            else
            {
                txtGuidePrice.text = string.Empty + (int)(PlayerData.instance.gold * 0.8);
            }
            GaragePanel.garagePanelType = GaragePanelType.Attribute;
            ignoreEventBg.SetActive(true);
            _deform.enabled = true;
            _deform.vignetteCenterRadius = new Vector4(0.4f, 0.6f, 0.35f, 0.6f);
        }
        //第一次进入车库，进入引导
        else
        {
            // First visit to the garage: the buy-motor guide opens and blocks other input; the tab
            // is set to Bike either way.
            if (PlayerData.instance.newBieBuyMotor)
            {
                guideBuyMotor.SetActive(true);
                ignoreEventBg.SetActive(true);
                _deform.enabled = true;
            }
            GaragePanel.garagePanelType = GaragePanelType.Bike;
        }

        // Vehicle choice: a vehicle just bought from the entry flow, else vehicle 1 for the first
        // purchase, else the one in use.
        var info = VehicleManager.instance.GetVehicleInfoWithPlayerExp();
        bool buyBike = PlayerData.instance.buyBike;
        //购买新车
        if (info != null && buyBike)
        {
            PlayerData.instance.buyBike = false;

            // The first two branches also reload the preview model, keeping the rotation of the
            // current preview.
            Refresh(info.id);
            _curVehicleCfg = VehicleManager.instance.GetVehicleInfo(info.id);
            _curMotor = PlayerData.instance.curPreviewMotor;
            LoadMotor(_curVehicleCfg);
        }
        //第一次购买车
        else if (PlayerData.instance.newBieBuyMotor)
        {
            Refresh(1);
            _curVehicleCfg = VehicleManager.instance.GetVehicleInfo(1);
            _curMotor = PlayerData.instance.curPreviewMotor;
            LoadMotor(_curVehicleCfg);
        }
        else
        {
            Refresh(PlayerData.instance.curUseVehicle);
            _curMotor = PlayerData.instance.curPreviewMotor;
        }

        // The special-offer check runs only when no guide, purchase flow or novice offer window is
        // taking over the screen.
        if (!buyBike
            && !PlayerData.instance.guideToUpAttribute
            && !PlayerData.instance.newBieBuyMotor
            && !TSingleton<UIManagerT>.Singleton.GetWindowActive("NoviceIapPanel"))
        {
            HaveEnoughGoldToUpAttribute();
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Needs _curVehicleCfg to be set by Refresh first; shows base life plus the player's bonus.
    /// </summary>
    public void RefreshMotorLife()
    {
        txtLife.text = "+ " + (_curVehicleCfg.life + PlayerData.instance.addMotorLife);
    }

    /// <summary>
    /// Builds the list only on the first call; later calls keep it even if the vehicle count
    /// changes.
    /// </summary>
    void SetCarPositions()
    {
        if (carPositions == null)
        {
            carPositions = new List<float>();
            int length = VehicleManager.instance._vehicleInfos.Count;
            for (int i = 0; i < length; ++i)
            {
                // Maps id i to (i - 3) / (count - 5). With 12 vehicles, i = 3 gives 0, i = 4 gives
                // about 0.143 and i = 10 gives 1, so the middle ids spread over the full scroll
                // range.
                float position = (i - 3) * 1f / (length - 3 - 3 + 1);

                carPositions.Add(position);

            }
        }
    }

    /// <summary>
    /// Unknown ids leave the screen and _curId unchanged. For a known id it updates the texts, then
    /// splits on ownership before reapplying the current tab.
    /// </summary>
    public void Refresh(int id)
    {
        SetCarPositions();

        _curVehicleCfg = VehicleManager.instance.GetVehicleInfo(id);
        if (_curVehicleCfg != null)
        {
            this._curId = id;
            RefreshPrevAndNextBtnState();
            txtName.text = _curVehicleCfg.name;
            txtPrice.text = _curVehicleCfg.gold + string.Empty;

            // Null when the player does not own this vehicle, which selects the locked branch
            // below.
            VehicleInfo boughtVehicle = PlayerData.instance.GetBoughtVehicle(_curId);


            txtLife.text = "+ " + (_curVehicleCfg.life + PlayerData.instance.addMotorLife);
            txtNeedLevel.text = Language.instance.GetText(68) + " " + _curVehicleCfg.level;

            //已经购买
            if (boughtVehicle != null)
            {
                this._haveCurBike = true;
                btnPlay.gameObject.SetActive(true);
                txtNeedLevel.gameObject.SetActive(false);
                btnBuyDot.SetActive(false);
                this._curVehicle = boughtVehicle;
                // Bars show the owned attribute levels; indices 0 to 2 are the three attributes.
                for (int i = 0; i < 3; i++)
                {
                    attrBars[i].Show(boughtVehicle.attrLevel[i], _curVehicleCfg.startAttr[i], _curVehicleCfg.maxAttr[i], _curVehicleCfg.maxLevelAttr[i], i, false);
                }

                lockPanel.SetActive(false);

                // Showing an owned vehicle also makes it the one in use.
                OnUse();

                RefreshUpgradePanel();
            }
            else
            {
                this._haveCurBike = false;
                btnPlay.gameObject.SetActive(false);
                txtNoviceTip.gameObject.SetActive(false);
                // Vehicles 5 and 10 show a dollar price from their purchase entry; vehicle 5 uses
                // a different entry once the novice purchase flag is set.
                if (this._curId == carfive || this._curId == carten)
                {
                    
                    noviceObj.SetActive(false);
                    txtNoviceTip.gameObject.SetActive(true);

                    if (this._curId == carfive)
                    {
                        if (!PlayerData.instance.noviceIap)
                        {
                            carIapInfo = IapManager.instance.GetIapInfoFromID((int)IapType.CarFiveUnlock);
                        }
                        else
                        {
                            carIapInfo = IapManager.instance.GetIapInfoFromID((int)IapType.MotorNinePriceChange);
                        }
                    }
                    else if(this._curId == carten)
                    {
                        carIapInfo = IapManager.instance.GetIapInfoFromID((int)IapType.CarTenUnlock);
                    }
                    txtNoviceTip.text = "$ " + carIapInfo.price;
                }
                else
                {
                    noviceObj.SetActive(true);
                }
                // The level requirement text appears only while the player's level is below the
                // vehicle's required level.
                txtNeedLevel.gameObject.SetActive(PlayerExpManager.instance.GetPlayerLevel() < _curVehicleCfg.level);
                btnBuy.SetActive(true);
                lockPanel.SetActive(true);
                for (int i = 0; i < 3; i++)
                {
                    attrBars[i].Show(0, _curVehicleCfg.startAttr[i], _curVehicleCfg.maxAttr[i], _curVehicleCfg.maxLevelAttr[i], i, false);
                }
            }
            // Reapplies the active tab so its panels and scroll target follow the new vehicle.
            ChangeGaragePanelType((int)garagePanelType);
        }
    }

    /// <summary>
    /// Each upgrade item gets the data for the next level of the matching attribute; GetLevelUpInfo
    /// reads _curVehicle, so this runs only for owned vehicles.
    /// </summary>
    void RefreshUpgradePanel()
    {
        for (int i = 0; i < upgradeItems.Length; i++)
        {
            upgradeItems[i].SetLevelUpInfo(GetLevelUpInfo((VehicleAttr)i), i);
        }
    }

    void Update()
    {


    }

    /// <summary>
    /// Set by ChangeGaragePanelType; FixedUpdate moves the bike list toward the target until it is
    /// close enough.
    /// </summary>
    bool _lerp;
    float _lerp_target;

    void FixedUpdate()
    {
        // Scrolling happens only on the Bike tab; switching tabs pauses it without clearing _lerp.
        if (_lerp && garagePanelType == GaragePanelType.Bike)
        {
            // Moves 5 × deltaTime of the remaining distance each step. With a 0.02 step that is
            // 10%, so a gap of 0.5 shrinks to 0.45, then 0.405, and so on.
            GameObject.Find("bike_Scroll").GetComponent<ScrollRect>().horizontalNormalizedPosition = Mathf.Lerp(GameObject.Find("bike_Scroll").GetComponent<ScrollRect>().horizontalNormalizedPosition, _lerp_target, 5f * Time.deltaTime);
            // Below 0.0005 from the target the animation stops.
            if (Mathf.Abs(GameObject.Find("bike_Scroll").GetComponent<ScrollRect>().horizontalNormalizedPosition - _lerp_target) < .0005f)
            {
                _lerp = false;
            }
        }

        // Red dots are recomputed every physics step from the current upgrade and buying state.
        upDot.SetActive(_haveCurBike && VehicleManager.instance.CanUpGrade());
        bikeDot.SetActive(VehicleManager.instance.CanBuyCar());
        gloveDot.SetActive(VehicleManager.instance.CanBuyGlove());
    }


    /// <summary>
    /// When no upgrade is affordable, the special offer panel opens on its first showing or while a
    /// pending package is flagged to show.
    /// </summary>
    private void HaveEnoughGoldToUpAttribute()
    {
        if (!VehicleManager.instance.CanUpGrade())
        {
            //是否弹起过特工礼包
            if (PlayerData.instance.firstShowSpecialIapKey)
            {
                PlayerData.instance.haveSpecialPackage = true;
                PlayerData.instance.showSpecialIapIcon = true;
                PlayerData.instance.totalCancelPayKey = 3;
                PlayerData.instance.totalCancelPayKey = 1;
                PlayerData.instance.specialPackageTime = DateTime.Now.AddDays(1);
                TSingleton<UIManagerT>.Singleton.ShowWindow("SpecialIapPanel", new UnityEngine.Object[] { });
            }
            else  if (PlayerData.instance.haveSpecialPackage
                && PlayerData.instance.showSpecialPackage)
            {
                TSingleton<UIManagerT>.Singleton.ShowWindow("SpecialIapPanel", new UnityEngine.Object[] { });
            }
        }
    }

    //购买金币货币
    public void BuyGold(int needGold, bool lockCar)
    {
        Debug.Log("GaragePanel,BuyGold");
        // Picks the gold package matched to the shortfall and starts its purchase; lockCar is not
        // read.
        IapInfo iapInfo = IapManager.instance.GetIapInfoWithNeedGold(needGold);
        IapManager.instance.InPurchasing(iapInfo);
    }

    [ComBind]
    public void BackToEntryScene()
    {
        // Hides the banner ad before leaving so it does not stay over the entry scene.
        AdManager.instance.curAd.HideBanner();
        SceneManager.LoadScene("Entry");
    }

    [ComBind]
    public void OnBuy()
    {
        Debug.Log("GaragePanel,OnBuy");
        // Vehicle 5 opens the novice offer window once the novice purchase flag is set, otherwise
        // it buys its own purchase entry directly.
        if (this._curId == carfive )
        {
            Debug.Log("GaragePanel,OnBuy1");
            PlayerData.instance.garageBuyNovicePackage = true;
            if (PlayerData.instance.noviceIap)
            {
                Debug.Log("GaragePanel,OnBuy2");
                TSingleton<UIManagerT>.Singleton.ShowWindow("NoviceIapPanel");
            }
            else
            {
                IapManager.instance.InPurchasing(carIapInfo);
            }
        }
        else if(this._curId == carten)
        {
            Debug.Log("GaragePanel,OnBuy3");
            PlayerData.instance.garageBuyNovicePackage = true;
            IapManager.instance.InPurchasing(carIapInfo);
        }
        else
        {
            // Shortfall passed to the gold shop. With price 3000 and 1800 gold, needGold is 1200.
            int needGold = _curVehicleCfg.gold - PlayerData.instance.gold;
            // At the required level the vehicle costs gold only; below it, one unlock key is also
            // spent.
            if (PlayerExpManager.instance.GetPlayerLevel() >= _curVehicleCfg.level)
            {
                Debug.Log("GaragePanel,OnBuy4");
                //金币购买
                if (PlayerData.instance.gold >= _curVehicleCfg.gold)
                {
                    Debug.Log("GaragePanel,OnBuy5");
                    PlayUnLockSound();
                    Umeng.GA.Buy(_curVehicleCfg.name, 1, _curVehicleCfg.gold);
                    PlayerData.instance.Buy(_curVehicleCfg);
                    Refresh(_curId);
                    PlayerData.instance.gold -= _curVehicleCfg.gold;
                    PlayerData.instance.Save();
                }
                else
                {
                    BuyGold(needGold, true);
                }
            }
            else
            {
                // Without a key but with enough gold, the player is sent to buy a key; without the
                // gold, to buy gold.
                if (PlayerData.instance.unlockMotorKey > 0)
                {
                    Debug.Log("GaragePanel,OnBuy6");
                    //金币购买
                    if (PlayerData.instance.gold >= _curVehicleCfg.gold)
                    {
                        Debug.Log("GaragePanel,OnBuy7");
                        PlayUnLockSound();
                        Umeng.GA.Buy(_curVehicleCfg.name, 1, _curVehicleCfg.gold);
                        PlayerData.instance.Buy(_curVehicleCfg);
                        Refresh(_curId);
                        PlayerData.instance.gold -= _curVehicleCfg.gold;

                        PlayerData.instance.unlockMotorKey--;
                        PlayerData.instance.Save();
                    }
                    else
                    {
                        BuyGold(needGold, true);
                    }
                }
                else
                {
                    if (PlayerData.instance.gold >= _curVehicleCfg.gold)
                    {
                        Debug.Log("GaragePanel,OnBuy8");
                        PlayerData.instance.garageIapGetKey = true;
                        IapManager.instance.InPurchasing(IapManager.instance.GetIapInfoFromID((int)IapType.UnlockMotorGetKey));
                    }
                    else
                    {
                        Debug.Log("GaragePanel,OnBuy9");
                        IapInfo goldInfo = IapManager.instance.GetIapInfoWithNeedGold(needGold);
                        IapManager.instance.InPurchasing(goldInfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guide purchase: buys the shown vehicle, takes its price from gold and saves, then moves the
    /// guide on to the tab switch.
    /// </summary>
    public void OnGuideBuy()
    {
        PlayUnLockSound();
        PlayerData.instance.Buy(_curVehicleCfg);
        Refresh(_curId);
        PlayerData.instance.gold -= _curVehicleCfg.gold;
        PlayerData.instance.Save();

        Umeng.GA.Buy(_curVehicleCfg.name, 1, _curVehicleCfg.gold);

        //引导
        guideBuyMotor.SetActive(false);
        // Moves the vignette focus to the tab-switch button for the next guide step.
        _deform.vignetteCenterRadius = new Vector4(0.4f, 0.6f, 0.35f, 0.6f);
        guideChangeGarageType.SetActive(true);
    }

    [ComBind]
    public void OnNext()
    {
        // Refresh ignores ids with no config, so the preview reloads the unchanged vehicle at
        // either end of the list.
        Refresh(_curId + 1);
        LoadMotor(_curVehicleCfg);
    }

    [ComBind]
    public void OnPlayNext()
    {
        OnUse();

    }

    [ComBind]
    public void OnPrev()
    {
        Refresh(_curId - 1);
        LoadMotor(_curVehicleCfg);
    }

    /// <summary>
    /// Prev is disabled on id 1 and Next on the last id; with a single vehicle only Prev is
    /// disabled because of the else-if.
    /// </summary>
    private void RefreshPrevAndNextBtnState()
    {
        btnPrev.interactable = true;
        btnNext.interactable = true;

        if (_curId == 1)
        {
            btnPrev.interactable = false;
        }
        else if (_curId == VehicleManager.instance._vehicleInfos.Count)
        {
            btnNext.interactable = false;
        }
    }

    /// <summary>
    /// Replaces the preview model, carrying over the old model's rotation, or 120 degrees around Y
    /// when there is none. A null config only removes the model.
    /// </summary>
    public void LoadMotor(VehicleCfgInfo vehicleCfg)
    {
        Vector3 motorRotation = new Vector3(0f, 120f, 0f);
        if (_curMotor != null)
        {
            motorRotation = _curMotor.transform.localEulerAngles;
            Destroy(_curMotor);
            _curMotor = null;
        }
        if (vehicleCfg != null)
        {
            _curMotor = VehicleManager.instance.LoadPreviewModel(vehicleCfg, motorRotation);
        }

    }

    [ComBind]
    public void OnUse()
    {
        // Flags the main panel only when the selection actually changes.
        if (PlayerData.instance.curUseVehicle != _curId)
        {
            MainPanel.instance.changebike = true;
            PlayerData.instance.curUseVehicle = _curId;
        }
    }

    VehicleLevelUpInfo GetLevelUpInfo(VehicleAttr attr)
    {
        // Asks for the data of the next level; null means no further level exists for this
        // vehicle.
        int level = _curVehicle.attrLevel[(int)attr];

        return VehicleManager.instance.GetLevelUpInfo(_curVehicleCfg.id, level + 1);
    }

    [ComBind]
    public void OnLevelUp(int attrIndex)
    {
        // Null info means the attribute is at its top level, and nothing changes.
        VehicleLevelUpInfo levelUpInfo = GetLevelUpInfo((VehicleAttr)attrIndex);
        if (levelUpInfo == null)
        {
            return;
        }

        // During a guide the charge is the guide price, not the level's cost, and the guide flags
        // are cleared.
        if (PlayerData.instance.guideToUpAttribute || PlayerData.instance.newBieBuyMotor)
        {
            PlayLevelUPSound();

            PlayLevelUpEffect();

            guideUpAttribute.SetActive(false);
            // Same rule as the guide price text: 1000 gold, or 80% of a smaller balance, so 700
            // gold costs 560.
            if (PlayerData.instance.gold >= guidePrice)
            {
                PlayerData.instance.gold -= guidePrice;
            }
            else
            {
                PlayerData.instance.gold -= (int)(PlayerData.instance.gold * 0.8);
            }

            PlayerData.instance.haveUpBikeAttribute = true;
            PlayerData.instance.guideToUpAttribute = false;
            _deform.enabled = false;
            ignoreEventBg.SetActive(false);
            if (PlayerData.instance.newBieBuyMotor)
            {
                PlayerData.instance.newBieBuyMotor = false;
            }
            else
            {
                Dictionary<string, string> eventProperties = new Dictionary<string, string>();
                eventProperties["MotorId"] = _curVehicleCfg.id + string.Empty;
                eventProperties["UPType"] = "SystemGuide";
                eventProperties["CurLevel"] = PlayerData.instance.GetLastUnlockLevel() + string.Empty;
            }
        }
        else
        {
            // Cost is read per attribute from the level data; a shortfall opens the gold shop and
            // returns before any state changes.
            if (levelUpInfo.consumeGold[attrIndex] > PlayerData.instance.gold)
            {
                int needGold = levelUpInfo.consumeGold[attrIndex] - PlayerData.instance.gold;
                BuyGold(needGold, false);
                return;
            }
            else
            {
                PlayLevelUPSound();

                PlayLevelUpEffect();
            }
            PlayerData.instance.haveUpBikeAttribute = true;
            PlayerData.instance.gold -= levelUpInfo.consumeGold[attrIndex];
            //升级摩托车
            if (attrIndex == 0)
            {
                // Attribute 0 marks the vehicle in use as changed for the main panel.
                MainPanel.instance.changebike = true;
            }

            Dictionary<string, string> eventProperties = new Dictionary<string, string>();
            eventProperties["MotorId"] = _curVehicleCfg.id + string.Empty;
            eventProperties["UPType"] = "Player";
            eventProperties["CurLevel"] = PlayerData.instance.GetLastUnlockLevel() + string.Empty;
        }

        // Both paths end here: raise the level by one, then recompute the attribute value.
        _curVehicle.attrLevel[attrIndex] = (ObscuredInt)(++_curVehicle.attrLevel[attrIndex]);
        // Linear scale from the start value to the max value over maxLevelAttr levels. Start 10,
        // max 50, 8 levels, level 3 gives 10 + 40 × 3 / 8 = 25.
        _curVehicle.attr[attrIndex] = _curVehicleCfg.startAttr[attrIndex] + (_curVehicleCfg.maxAttr[attrIndex] - _curVehicleCfg.startAttr[attrIndex]) * (int)_curVehicle.attrLevel[attrIndex] / _curVehicleCfg.maxLevelAttr[attrIndex];

        PlayerData.instance.Save();

        VehicleInfo boughtVehicle = PlayerData.instance.GetBoughtVehicle(_curId);

        attrBars[attrIndex].Show(boughtVehicle.attrLevel[attrIndex], _curVehicleCfg.startAttr[attrIndex], _curVehicleCfg.maxAttr[attrIndex], _curVehicleCfg.maxLevelAttr[attrIndex], attrIndex, true);

        // Refresh redraws the bars without animation, so the animated Show above is followed by a
        // full refresh of the screen.
        Refresh(_curId);
    }

    GameObject levelUpeffect;

    public void PlayLevelUpEffect()
    {
        // Any earlier effect is removed before a new one is spawned.
        Destroy(levelUpeffect);
        levelUpeffect = TSingleton<PrefabPoolManager>.Singleton.SpawnObject("levelUPeffectParent", PREFAB_TYPE.EFFECT);
        // Detached from its parent so it stays at the root of the scene until its coroutine
        // destroys it.
        levelUpeffect.transform.SetParent(null);
        StartCoroutine(DestroyLevelupeffect());
    }

    IEnumerator DestroyLevelupeffect()
    {
        // Destroys whatever effect the field holds five seconds after this call.
        yield return new WaitForSeconds(5f);
        Destroy(levelUpeffect);
    }

    [ComBind]
    public void OpenFreeGolds()
    {
        //免费金币
        TSingleton<UIManagerT>.Singleton.ShowWindow("FreeCoinsWindowPanel")
            .GetGameObject()
            .GetComponent<UICommonWnd>()
            .Show(string.Empty, () =>
             {
                 // A reward video is offered only when one is available for the main page and ads
                 // are not turned off; otherwise a tip window opens.
                 if (AdManager.instance.curAd.HasVideo(AlneNorAd.PAGE_MAIN) && !PlayerData.instance.noAds)
                 {
                     AdManager.instance.PlayVideo(AdManager.ADDMONEY_TYPE, (int code) =>
                     {
                         // Paid by PlayerData's free-coin rules: the fifth claim starts a day's wait.
                         if (PlayerData.instance.CanGetFreeCoin())
                         {
                             PlayerData.instance.gold += FREE_COIN_GOLD;
                             PlayerData.instance.totalFreeCoin++;
                             PlayerData.instance.freeCoinIntervalTime = DateTime.Now.AddMinutes(30);
                             // Each paid claim also sets a 30-minute gap before the next one.
                             if (PlayerData.instance.totalFreeCoin >= 5)
                             {
                                 PlayerData.instance.totalFreeCoin = 0;
                                 PlayerData.instance.freeCoinTime = DateTime.Now;
                             }
                         }
                     });
                 }
                 else
                 {
                     TSingleton<UIManagerT>.Singleton.ShowWindow("CommonWindowPanel")
                    .GetGameObject()
                    .GetComponent<UICommonWnd>().Show((int)TextIdType.PublicTip, () =>
                    {
                    });
                 }
             });
    }

    [ComBind]
    public void GuideChangeGaragePanelType()
    {
        // In the new-player flow, swaps the tab-switch guide for the upgrade guide and prices it
        // like Start does.
        if (PlayerData.instance.newBieBuyMotor)
        {
            guideChangeGarageType.SetActive(false);
            guideUpAttribute.SetActive(true);
            if (PlayerData.instance.gold >= guidePrice)
            {
                txtGuidePrice.text = string.Empty + guidePrice;
            }
            else
            {
                txtGuidePrice.text = string.Empty + (int)(PlayerData.instance.gold * 0.8);
            }
        }
        // Uses the default type 0, so the tab opened is whichever enum member has value 0.
        ChangeGaragePanelType();
    }

    public void ChangeGaragePanelType(int type = 0)
    {
        // The int is cast straight to the enum, and typeHighLight must be in the same order as the
        // enum values.
        garagePanelType = (GaragePanelType)(type);
        SetHighLight(type);
        // The level-up panel of the attribute tab appears only for owned bikes.
        if (garagePanelType == GaragePanelType.Attribute)
        {
            var vehicle = PlayerData.instance.GetBoughtVehicle(_curId);
            bikePanel.SetActive(false);
            if (vehicle != null)
            {
                levelUpPanel.SetActive(true);
            }
            else
            {
                levelUpPanel.SetActive(false);
            }
        }
        if (garagePanelType == GaragePanelType.Bike)
        {
            levelUpPanel.SetActive(false);

            bikePanel.SetActive(true);

            GarageInfos.instance.RefreshGarageInfos();

            // Ids 1 to 3 scroll to the start and the last three ids to the end; others use
            // carPositions. With 12 vehicles, id 9 targets 6/7 and id 10 targets 1.
            if (_curId < 4)
            {
                _lerp_target = 0;
            }
            else if (_curId > VehicleManager.instance._vehicleInfos.Count - 3)
            {
                _lerp_target = 1;
            }
            else
            {
                _lerp_target = carPositions[_curId];
            }

            _lerp = true;
        }

        if (garagePanelType == GaragePanelType.Glove)
        {
            levelUpPanel.SetActive(false);

            bikePanel.SetActive(true);

            GarageInfos.instance.RefreshGarageInfos();
        }
    }

    public void SetHighLight(int idx)
    {
        // Exactly one highlight is active; an index outside the array turns them all off.
        for (int i = 0; i < typeHighLight.Length; i++)
        {
            typeHighLight[i].SetActive(i == idx);
        }
    }

    public void PlayUnLockSound()
    {
        if (GameStateManager.enableSound)
        {
            // Each sound plays only while sound is enabled in GameStateManager.
            unlockSound.GetComponent<AudioSource>().Play();
        }

    }

    public void PlayClickSound()
    {
        if (GameStateManager.enableSound)
        {
            clickSound.Play();
        }

    }

    public void PlayLevelUPSound()
    {
        if (GameStateManager.enableSound)
        {
            leveupSound.Play();
        }
    }

    public void BackToMain()
    {

        // Leaving the garage shows the vehicle in use again, not the last one browsed.
        GetComponent<AnimationTools>().Trigger("Hide");
        LoadMotor(VehicleManager.instance.GetVehicleInfo(PlayerData.instance.curUseVehicle));
    }

}
