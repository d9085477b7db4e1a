/*
 * Drives a player bike that moves forward along world Z at moveSpeed and strafes sideways from a
 * smoothed lean; speed changes come from braking, from gas through a small engine and gear model,
 * or from coasting. Start picks a vehicle config from PlayerData flags and derives max speed,
 * acceleration and braking from it through GetCurAttr. Each Update then runs input, terrain-border
 * checks, HandleGear and HandleEngineSimulation, and FixedUpdate turns the resulting speed and
 * curRpm into gauge needle rotations. Trigger contacts lead to a coin pickup, a slowed hit or
 * Crash; Reset restores the bike after a crash and starts a blink during which triggers are
 * ignored.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
public class BikeControlEx : MonoBehaviour
{
    /// <summary>
    /// Found in children at Start; Update feeds it the wheel RPM each frame, and zero once the game
    /// state is Finished.
    /// </summary>
    RealisticEngineSound_mobile _soundEngine;
    [SerializeField]
    public Transform bikeSteer;
    [SerializeField]
    public GameObject spotLight;
    [SerializeField]
    public GameObject dashboardlight;

    CameraShaker _cameraShaker;
    CameraControl _cameraControl;

    public AnimationTools handAnimation;
    /// <summary>
    /// Set by Crash and cleared by ResetCamera; while true, Update applies no lean, forward motion
    /// or handlebar rotation.
    /// </summary>
    [HideInInspector]
    public bool crash = false;

    Transform _trans;
    /// <summary>
    /// Captured at Start; ResetCamera reuses only its y.
    /// </summary>
    Vector3 _initPos;
    Rigidbody _myRigidbody;
    Renderer[] _allRenderers;
    float _accel, _steer;
    /// <summary>
    /// Handlebar euler angles captured at Start; Update keeps these and replaces a single axis with
    /// handleRotateAmount.
    /// </summary>
    float _steerRotationX,_steerRotationY;
    /// <summary>
    /// When true, handleRotateAmount is applied around Z with X and Y kept; otherwise it is applied
    /// around Y with Z set to zero.
    /// </summary>
    public bool rotateHandleAroundZ;
    public float handleRotateAmount;

    Vector3 _cameraTransOffset;
    Vector3 _cameraRotOffset;

    /// <summary>
    /// Forward speed in internal units per second, added to position z each Update; speedKmh is 2.5
    /// times this.
    /// </summary>
    public float moveSpeed { get; set; }
    public float accel { get { return _accel; }  set { _accel = value;  } }

    /// <summary>
    /// Both flags are cleared at the top of each Update and set only while the bike is held at a
    /// terrain border and steering into it.
    /// </summary>
    public bool isScrapingLeft;
    public bool isScrapingRight; 


    /// <summary>
    /// Set by the first instance to run Awake; a later instance leaves it unchanged and also skips
    /// setting _trans and lastLocalPos.
    /// </summary>
    static BikeControlEx _instance;

    public static BikeControlEx instance { get { return _instance; } }    

   
    VehicleInfo _curVehicleInfo;
   

    /// <summary>
    /// Compared with speedKmh, not moveSpeed: touching a terrain border above this value crashes
    /// instead of scraping.
    /// </summary>
    public float crashSpeed = 96;
    /// <summary>
    /// Used as the starting moveSpeed and as the floor after a border-impact speed penalty.
    /// </summary>
    public float baseSpped  = 8;
    /// <summary>
    /// Overwritten in Start from the Speed attribute, so the inspector value does not survive into
    /// play.
    /// </summary>
    public float maxSpeed   = 80;
    /// <summary>
    /// Floor for braking and the target of coasting.
    /// </summary>
    float       _minSpeed   = 8;
    public float maxHorSpeed= 5f;
    public float maxSteerAngle = 30;
    public float maxTurn    = 1.5f;
    public float halfWidth = 2.0f;
    public float frontLength = 7.0f;
    /// <summary>
    /// Contributes a constant 500 * 0.002 = 1 to the lean target in Update.
    /// </summary>
    float _handling = 500;
    float _motorRotationDamping = 10.0f;
    /// <summary>
    /// Records which side of a struck vehicle the bike was placed on; read during hit recovery to
    /// restrict the lean direction.
    /// </summary>
    HitLocation _vehicleHitLocation = HitLocation.Back;

    public VehicleCfgInfo _curVehicleCfg;
    /// <summary>
    /// Overwritten in Start from the Security attribute; subtracted per second from moveSpeed while
    /// the brake is held.
    /// </summary>
    public float braking    = 10;
    public float acceleration = 40;
    /// <summary>
    /// Factor from 0 to 1 that scales gas acceleration. It is recomputed in Update after the speed
    /// step, so the very first gas frame uses the initial 0 and adds no speed.
    /// </summary>
    private float curTiltEffectOnSpeed = 0.0f;

    private void Awake()
    {

        // Only the first instance sets up _trans and seeds lastLocalPos, the local position that
        // Update writes back each frame; newbie sessions start 2 units further along X.
        if (_instance == null)
        {
            _instance = this;
            _trans = this.transform;
            if (PlayerData.instance.newBie)
            {
                lastLocalPos = (base.transform.localPosition + new Vector3(2f, 0f, 0f));
            }
            else
            {
                lastLocalPos = base.transform.localPosition;
            }
        }   
    }

    private void Start()
    {
        _initPos = this.transform.position;
        // Config precedence is newbie or newBieBuyMotor, then free bike, then lucky task, then the
        // owned vehicle, matching the branches in GetCurAttr.
        _curVehicleInfo = PlayerData.instance.curVehicle;
        if (PlayerData.instance.newBie || PlayerData.instance.newBieBuyMotor)
        {
            _curVehicleCfg = VehicleManager.instance.GetNewBieVehicleInfo();
        }
        else
        {
            if (PlayerData.instance.UseFreeBike)
            {
                _curVehicleCfg = VehicleManager.instance.GetFreeVehicleInfo();
            }
            else if (PlayerData.instance.onLuckyTask)
            {
                _curVehicleCfg = VehicleManager.instance.GetVehicleInfo(PlayerData.instance.luckyMotorId);
            }
            else
            {
                _curVehicleCfg = VehicleManager.instance.GetVehicleInfo(_curVehicleInfo.id);
            }
        }
        // Default gear ratios are used when the inspector array is empty; curGear starts at 2 and
        // indexes this array in HandleGear and GetEngineRPM.
        if (GearRatio.Length == 0)
            GearRatio = new float[5] {25.985f, 19.917f, 18.15f, 5.955f, 4f };

        // This local moveSpeed hides the property. GetCurAttr divides by 2.5, so this local undoes
        // that: for a raw attribute of 200, GetCurAttr gives 80, the local is 200 (the speed gauge
        // full scale in km/h), and maxSpeed becomes 80.
        float moveSpeed = GetCurAttr(VehicleAttr.Speed) * 2.5f;
        this.moveSpeed = baseSpped;
        this.maxSpeed = moveSpeed / 2.5f;
        _maxAnalogSpeedIndicatorValue = moveSpeed;
        _maxAnalogRpmIndicatorValue = MaxEngineRPM;      

        // Example with the defaults and maxSpeed 80: 5.5 * 30 * 0.00017 * 80 / 140 ≈ 0.016.
        acceleration = FinalGearRatio * EngineTorqueConstant * mSpeedTorqueCoeff * maxSpeed / 140;
        braking = GetCurAttr(VehicleAttr.Security);

        _allRenderers = _trans.GetComponentsInChildren<Renderer>();
        _cameraControl = gameObject.GetComponent<CameraControl>();
        _cameraShaker = Camera.main.GetComponent<CameraShaker>();

        _cameraTransOffset = transform.position - Camera.main.transform.position;
        _cameraRotOffset = transform.rotation.eulerAngles - Camera.main.transform.rotation.eulerAngles;

        _myRigidbody = transform.GetComponent<Rigidbody>();
        // The original handlebar rotation is kept so ResetCamera can restore it after a crash.
        _steerRotation = this.bikeSteer.localRotation;
        _steerRotationX = _steerRotation.eulerAngles.x;
        _steerRotationY = _steerRotation.eulerAngles.y;
        // The starting needle angles are stored; FixedUpdate then rotates the needles by deltas
        // relative to this pose.
        if (analogSpeedIndicator != null) {
            _initSpeedIndicatorRotation = analogSpeedIndicator.localEulerAngles;
        }
        if (analogRpmIndicator != null) {
            _initRpmIndicatorRotation = analogRpmIndicator.localEulerAngles;
        }       
        _soundEngine = this.gameObject.GetComponentInChildren<RealisticEngineSound_mobile>();
        // The sound limit is the wheel RPM at maxSpeed, the same scale that Update feeds into
        // engineCurrentRPM.
        _soundEngine.maxRPMLimit = GetMaxWheelRPM();
         LoadGlove();
        LevelInfo curLevel = LevelManager.instance.curLevel;
        MeshRenderer handleRenderer = bikeSteer.GetComponent<MeshRenderer>();
        // Dusk and night scenes turn on the lights and make the handlebar materials emit white;
        // other scenes set emission to black and turn the lights off.
        if (curLevel.sceneTime == SceneTime.Dusk || curLevel.sceneTime == SceneTime.Night)
        {
            spotLight.SetActive(true);
            if (dashboardlight != null)
            {
                dashboardlight.SetActive(true);
            }
            for (var i = 0; i < handleRenderer.materials.Length; i++)
            {
                handleRenderer.materials[i].SetColor("_EmissionColor", Color.white);
            }
        }
        else
        {
            for (var i = 0; i < handleRenderer.materials.Length; i++)
            {
                handleRenderer.materials[i].SetColor("_EmissionColor", Color.black);
            }

            spotLight.SetActive(false);
            if (dashboardlight != null)
            {
                dashboardlight.SetActive(false);
            }
        }
        // The gear text starts at "1"; from then on, Update overwrites it with curGear each frame.
        if (gearDisplay != null)
        {
            gearDisplay.text = "1";
        }
        if (kmhDisplay != null)
        {
            kmhDisplay.text = Mathf.CeilToInt(this.speedKmh).ToString();
        }
    }

    /// <summary>
    /// Looks up the sound component on a scene object by name rather than using _soundEngine, so
    /// the call depends on that object's name.
    /// </summary>
    public void StopMotoSound()
    {
        GameObject.Find("i4_german").GetComponent<RealisticEngineSound_mobile>().enabled = false;
    }

    /// <summary>
    /// Loads the equipped glove's texture from Resources under textures/gloves and applies it as
    /// the main texture of the hand mesh's material.
    /// </summary>
    void LoadGlove()
    {
        SkinnedMeshRenderer handRenderer = handAnimation.GetComponentInChildren<SkinnedMeshRenderer>();

        GloveCfgInfo gloveInfo = GloveManager.instance.GetGloveInfo(PlayerData.instance.curUseGlove);
        Texture gloveTexture = Resources.Load<Texture>("textures/gloves/"+gloveInfo.texture);
        handRenderer.material.SetTexture("_MainTex", gloveTexture);
    }

    [SerializeField]
    public Transform analogRpmIndicator;
    [SerializeField]
    public float analogRpmIndicatorMaxAngle;
    float _maxAnalogRpmIndicatorValue;
    [SerializeField]
    public TextMeshPro kmhDisplay;
    [SerializeField]
    public TextMeshPro gearDisplay;

    Vector3 _initRpmIndicatorRotation;
    float _prevRpmIndicatorRotate;
    float _prevSpeedIndicatorRotate;

    /// <summary>
    /// Needle angle grows linearly with speedKmh and reaches analogSpeedIndicatorMaxAngle at the
    /// gauge maximum set in Start; for example, a max angle of 270 with a max of 200 gives 135 at
    /// 100 km/h.
    /// </summary>
    float speedIndicatorRotate
    {
        get
        {
            return this.speedKmh * (analogSpeedIndicatorMaxAngle / _maxAnalogSpeedIndicatorValue);
        }
    }

    /// <summary>
    /// Same linear mapping for curRpm, with MaxEngineRPM as full scale.
    /// </summary>
    float rpmIndicatorRotate
    {
        get
        {
            return curRpm * (analogRpmIndicatorMaxAngle / _maxAnalogRpmIndicatorValue);
        }
    }

    /// <summary>
    /// The special sessions use the config's maxAttr directly. Otherwise the value is interpolated
    /// from startAttr to maxAttr by upgrade level over maxLevelAttr, then divided by 2.5; for
    /// example, start 100, max 200 and level 5 of 10 give (100 + 5 * 100 / 10) / 2.5 = 60. The
    /// config and vehicle it reads are set in Start.
    /// </summary>
    public float GetCurAttr(VehicleAttr attrType)
    {
        if (PlayerData.instance.newBie || PlayerData.instance.newBieBuyMotor)
        {
            return VehicleManager.instance.GetNewBieVehicleInfo().maxAttr[(int)attrType] / 2.5f;
        }
        else
        {
            if (PlayerData.instance.UseFreeBike)
            {
                return VehicleManager.instance.GetFreeVehicleInfo().maxAttr[(int)attrType] / 2.5f;
            }
            else if (PlayerData.instance.onLuckyTask)
            {
                return VehicleManager.instance.GetVehicleInfo(PlayerData.instance.luckyMotorId).maxAttr[(int)attrType] / 2.5f;
            }
            return (_curVehicleCfg.startAttr[(int)attrType] + (int)_curVehicleInfo.attrLevel[(int)attrType] * (_curVehicleCfg.maxAttr[(int)attrType] - _curVehicleCfg.startAttr[(int)attrType]) / _curVehicleCfg.maxLevelAttr[(int)attrType]) / 2.5f;

        }
    }

    void FixedUpdate()
    {
        if (GameStateManager.state == GameState.Finished)
            return;

        // The gas animation follows both press and release, while the brake animation fires only
        // on a new press.
        if (this._oldGasPressed != this._gasPressed)
        {
            this.handAnimation.Trigger("GasPressed", _gasPressed);
            this._oldGasPressed = this._gasPressed;
        }
        if (this._oldBrakePressed != this._brakePressed)
        {
            if (this._brakePressed)
            {
                this.handAnimation.Trigger("BrakePressed");
            }
            this._oldBrakePressed = this._brakePressed;
        }

        // The needle rotates by the difference from the last applied angle, so its total turn from
        // the initial pose always equals the current value.
        if (analogSpeedIndicator != null && speedIndicatorRotate != _prevSpeedIndicatorRotate) {
            analogSpeedIndicator.Rotate(Vector3.forward, speedIndicatorRotate - _prevSpeedIndicatorRotate);
            _prevSpeedIndicatorRotate = speedIndicatorRotate;
        }

        if (analogRpmIndicator != null && rpmIndicatorRotate != _prevRpmIndicatorRotate)
        {
            analogRpmIndicator.Rotate(Vector3.forward, rpmIndicatorRotate - _prevRpmIndicatorRotate);
            _prevRpmIndicatorRotate = rpmIndicatorRotate;
        }
    }

    void ProcessEffect()
    {
        
    }

    Quaternion _steerRotation;
    /// <summary>
    /// Steering input whose sign gives direction; a negative value steers toward the left border.
    /// It feeds the lean, handlebar angle, scraping flags and tilt penalty.
    /// </summary>
    public float steerAmount = 0f;   
    bool _oldGasPressed, _gasPressed;
    bool _brakePressed;
    bool _canPlayHit;

    public bool gasPressed
    {
        get
        {
            return _gasPressed;
        }
        set
        {
            _gasPressed = value;
        }
    }
    public bool brakePressed
    {
        get
        {
            return _brakePressed;
        }
        set
        {
            _brakePressed = value;
        }
    }

    float _accelInput;
    /// <summary>
    /// Reads are clamped to the range 0 to 1; the stored value is left as written.
    /// </summary>
    public float accelInput
    {
        get { return Mathf.Clamp(_accelInput,0f,1f); }
        set {_accelInput = value; }
    }   

    /// <summary>
    /// Written back to the transform at the start of each Update outside hit recovery, which
    /// discards any other change made to the transform since the previous Update.
    /// </summary>
    Vector3 lastLocalPos;

    bool _oldBrakePressed; 
    /// <summary>
    /// Extra camera shake that builds while braking.
    /// </summary>
    float _curShakeWithBrake = 0f;
    public float strafe;
    /// <summary>
    /// Counts hit-recovery time; recovery ends after 0.5 s.
    /// </summary>
    float _vehicleHitTimer;
    float steer2;
    /// <summary>
    /// Current lean, lerped toward a target each Update; it drives both the sideways strafe and the
    /// body roll.
    /// </summary>
    float motorRotation;
    float flipRotate;

    private void Update()
    {

        if (GameStateManager.state == GameState.Finished)
        {
            _soundEngine.engineCurrentRPM = 0;
            return;
        }

        // The sound's engine RPM is the wheel RPM (speedKmh * 6), not curRpm.
        _soundEngine.engineCurrentRPM = this.GetWheelRPM();
        this.isScrapingLeft = false;
        this.isScrapingRight = false;

        // During hit recovery, moveSpeed is frozen at the value HitVehicleSlowly set.
        if (!_hasHitVehicle)
        {

            if (!GlobalConfig.DEBUG)
                _trans.localPosition = lastLocalPos;
            // For example, braking 10 over a 0.1 s frame removes 1 unit, but never below
            // _minSpeed.
            if (brakePressed)            
                moveSpeed = Mathf.Max(moveSpeed - braking * Time.deltaTime, _minSpeed);            
            else if(gasPressed)
            {
                // The factor is 1 at standstill and 0.3 at maxSpeed; at moveSpeed 40 with maxSpeed
                // 80 it is 0.65.
                float velocityEffect = 1.0f - 0.7f * (moveSpeed / maxSpeed);   
                // The torque can be negative while shifting or above MaxEngineRPM, so holding the
                // gas can still lower the speed.
                float moveSpeedDelta = mEngineProducedTorque * GearRatio[curGear] * acceleration * Time.deltaTime * velocityEffect * curTiltEffectOnSpeed;
                moveSpeed += moveSpeedDelta;
                if (moveSpeed >= maxSpeed)
                    moveSpeed = maxSpeed;
                   
            }
            else if(!PlayerData.instance.newBie)
            { 
                // Without input, the speed drifts toward _minSpeed at 2 units per second, except
                // in newbie sessions, where it holds.
                moveSpeed = Mathf.MoveTowards(moveSpeed, _minSpeed, Time.deltaTime*2.0f);
            }
           
        }
       

        // Re-armed only once the bike is inside both borders by halfWidth, so each border contact
        // applies the speed loss and shake once.
        if(!_canPlayHit)
        {
            if (posX > GlobalConfig.LEFT_BORDER_TERRAIN+ halfWidth && posX < GlobalConfig.RIGHT_BORDER_TERRAIN- halfWidth)
            {
               
                _canPlayHit = true;
            }                       
        }    

        // Past the left border: above crashSpeed km/h the bike crashes; otherwise it is clamped to
        // the border and scrapes.
        if (posX < GlobalConfig.LEFT_BORDER_TERRAIN)
        {
            if (speedKmh > crashSpeed)
            {
                Crash();
                return;
            }
            else
            {
                SoundManger.instance.PlayFrictionSound(true);                
                _trans.position = new Vector3(GlobalConfig.LEFT_BORDER_TERRAIN, _trans.position.y, posZ);
                if (_canPlayHit)
                {
                    // The impact removes 32.5 units (81.25 km/h), but never drops below baseSpped.
                    if(!PlayerData.instance.newBie)
                        moveSpeed = Mathf.Max(baseSpped, moveSpeed - 32.5f);
                    _canPlayHit = false;
                    // The shake uses the speed after the penalty, converted to km/h.
                    _cameraShaker.CrashWithSpeed(moveSpeed * 2.5f);
                }
                if (steerAmount < 0)
                {                    
                    this.isScrapingLeft = true;
                }

            }
        }
        else if (posX > GlobalConfig.RIGHT_BORDER_TERRAIN)
        {
            // This mirrors the left-border handling for the right border.
            if (speedKmh > crashSpeed)
            {
                Crash();
                return;
            }
            else
            {
                SoundManger.instance.PlayFrictionSound(true);
                _trans.position = new Vector3(GlobalConfig.RIGHT_BORDER_TERRAIN, _trans.position.y, posZ);
                if (_canPlayHit)
                {
                    if (!PlayerData.instance.newBie)
                        moveSpeed = Mathf.Max(baseSpped, moveSpeed - 32.5f);
                    _canPlayHit = false;
                    _cameraShaker.CrashWithSpeed(moveSpeed * 2.5f);
                }             
                if (steerAmount > 0)
                {                    
                    this.isScrapingRight = true;
                }
            }
        }
        else
        {
            SoundManger.instance.PlayFrictionSound(false);
        }

        // For example, at 100 km/h with full steer (1) the factor is 1 - 0.5 = 0.5; at 200 km/h or
        // more with full steer, it reaches 0.
        curTiltEffectOnSpeed = 1.0f - Mathf.Min(1.0f, 0.005f * speedKmh * Mathf.Abs(steerAmount));

        // The gear is chosen before the engine step, since GetEngineRPM reads curGear.
        HandleGear();
        HandleEngineSimulation();

        if (gearDisplay != null) {
            gearDisplay.text = curGear.ToString();
        }

        if (kmhDisplay != null) {
            kmhDisplay.text = Mathf.CeilToInt(this.speedKmh).ToString();
        }

        if (_hasHitVehicle)
        {
            _vehicleHitTimer += Time.deltaTime;
            if (_vehicleHitTimer > 0.5f)
            {
                _hasHitVehicle = false;
                _vehicleHitTimer = 0;
            }
        }     
    

        if (!crash)
        {
            // For example, moveSpeed 25 with steerAmount 1 gives a target of 10 + 1 + 1 = 12.
            float leanTarget = (10f + (moveSpeed - 15.0f) * 0.1f + _handling * 0.002f) * steerAmount * (1.0f);
            
            motorRotation = Mathf.Lerp(motorRotation, leanTarget, (_motorRotationDamping * Time.deltaTime));

            // During a hit recovery, lean toward the struck vehicle is blocked: a hit with the bike
            // on the car's left allows only non-positive lean, a rear or right-side hit only
            // non-negative.
            if (_hasHitVehicle)
            {
                if (_vehicleHitLocation == HitLocation.Left)
                {
                    motorRotation = Mathf.Min(0, motorRotation);
                }
                else
                {
                    motorRotation = Mathf.Max(0, motorRotation);
                }
            }
            
            // The sideways speed is 0.8 times the lean per second.
            strafe = motorRotation * 0.8f *  Time.deltaTime;            

            _trans.position += new Vector3(strafe,  0, moveSpeed * Time.deltaTime);
            // The new local position is stored so the next Update can restore it.
            this.lastLocalPos = _trans.localPosition;


            float flipSteerRange = motorRotation * 0.8f;
            // The whole rotation is replaced with a pure roll opposite to the lean.
            _trans.rotation = Quaternion.Euler(0f,0f, -flipSteerRange);

            // The handlebar angle eases toward steerAmount * 10 degrees.
            handleRotateAmount = Mathf.Lerp(handleRotateAmount, steerAmount*10.0f, 10* Time.deltaTime);
            if (rotateHandleAroundZ)
            {
                bikeSteer.localRotation = Quaternion.Euler(_steerRotationX, _steerRotationY, handleRotateAmount);
               
            }
            else
            {
                bikeSteer.localRotation = Quaternion.Euler(_steerRotationX,handleRotateAmount, 0f);
            }
                
            
        }


        // While braking, the extra shake eases toward (speedKmh - 20) * 5, which is negative below
        // 20 km/h; on release it drops to zero at once.
        _curShakeWithBrake = brakePressed ? Mathf.Lerp(_curShakeWithBrake, (speedKmh - 20f) * 5f, 1f * Time.deltaTime) : 0f;        
        _cameraShaker.ShakeWithSpeed(this.speedKmh + _curShakeWithBrake);

    }

    public float speedKmh
    {
        get { return moveSpeed * 2.5f; }
    }

    public Vector3 position
    {
        get { return _trans.position; }
    }

    Vector3 _hitPos;
    bool _hasHitVehicle;
    bool _isBlink = false;

    void OnTriggerEnter(Collider other)
    {
        // Contacts are ignored once the game is finished and during the post-reset blink.
        if (GameStateManager.state == GameState.Finished || _isBlink)            
            return;

        if (other.tag.Equals("Coin"))
        {
            OnEatCoin(other.transform);
            return;
        }

        VehicleObject vehicle = other.GetComponent<VehicleObject>();
        if (vehicle == null)
            return;

        // Newbie sessions always take a slowed hit, with no crash.
        if (PlayerData.instance.newBie)
        {
            HitVehicleSlowly(vehicle, 13);
            return;
        }


        // The bike's position at contact is saved; HitVehicleSlowly offsets from it to separate
        // the bike from the vehicle.
        _hitPos = position;
        if (vehicle.isOnOppositeLane)
        {
            Crash();
        }
        else
        {
            // When the vehicle's front is already behind the bike's origin, the vehicle is
            // deactivated with no penalty to the bike.
            if(vehicle.posZ + vehicle.frontLength < posZ)
            {
                vehicle.Deactivate(true);
            }
            else if (vehicle.posZ + vehicle.frontLength < (posZ + frontLength))
            {
                if (moveSpeed > vehicle.curSpeed + 50 * GlobalConfig.oneOverMsToKmhFactor)
                    Crash();
                else
                    HitVehicleSlowly(vehicle, 4);
            }
            else
            {
                // When the vehicle extends past the bike's front, the crash threshold is the same,
                // but a survived hit costs 13.
                if (moveSpeed > vehicle.curSpeed + 50 * GlobalConfig.oneOverMsToKmhFactor)
                    Crash();
                else
                    HitVehicleSlowly(vehicle, 13);
            }
                
            
        }
        
    }

    void OnEatCoin(Transform coinTrans)
    { 
        LevelManager.instance.goldCollection++;
        UIManager.instance.hud.PlayGoldEffect(Camera.main.WorldToScreenPoint(coinTrans.position));
        coinTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by name through iTween's oncomplete in HitVehicleSlowly, so renaming it breaks that
    /// callback.
    /// </summary>
    void NewBieHitEnd()
    {
        UINewBie.instance.HitModelCar();
    }

    void HitVehicleSlowly(VehicleObject vehicle, float speedDecrease)
    {
        SoundManger.instance.PlayLowcrashSound();
        _cameraShaker.CrashWithSpeed(speedKmh);
        // In newbie sessions, the run ends and the bike is eased 15 units back over 2 s before the
        // tutorial callback runs.
        if (PlayerData.instance.newBie)
        {            
            GameStateManager.state = GameState.Finished;
            lastLocalPos = (_trans.position + new Vector3(0f, 0f, -15f));
            iTween.MoveTo(this.gameObject, iTween.Hash(new object[]
            {
                "position",
                 lastLocalPos,
                "time",
                2f,
                "easeType",
                iTween.EaseType.easeOutCirc,
                "oncomplete",
                "NewBieHitEnd",//在完成属性动画后执行
                "oncompletetarget",
                base.gameObject

            }));
        }
        else {
            // The bike drops to the struck vehicle's speed minus the decrease, never below 0.
            moveSpeed = Mathf.Max(0, vehicle.curSpeed - speedDecrease * GlobalConfig.oneOverMsToKmhFactor);
            _hasHitVehicle = true;
            vehicle.hasBeenHit = true;
            // If the bike's midpoint is behind the vehicle's rear, the hit counts as rear-end and
            // the bike is pulled back 0.5. Otherwise it is pushed 0.35 sideways away from the
            // vehicle's center.
            if ((position.z + frontLength * 0.5f) < vehicle.posZ - vehicle.backLength)
            {
                _trans.position = _hitPos - new Vector3(0, 0, 0.5f);
                _vehicleHitLocation = HitLocation.Back;
            }
            else
            {
                if (posX > vehicle.posX)
                {
                    _trans.position = _hitPos + new Vector3(0.35f, 0, 0);
                    _vehicleHitLocation = HitLocation.Right;
                }
                else
                {
                    _trans.position = _hitPos - new Vector3(0.35f, 0, 0);
                    _vehicleHitLocation = HitLocation.Left;
                }

            }
            Debug.Log("moveSpeed:" + moveSpeed+",hitLocation:"+ _vehicleHitLocation.ToString());
        }     
       

    }

    public float posX
    {
        get
        {
            return _trans.position.x;
        }
    }

    public float posZ
    {
        get
        {
            return _trans.position.z;
        }
    }

    
    /// <summary>
    /// Sets the game state to Finished, which stops Update, FixedUpdate and trigger handling until
    /// Reset's blink sets it back to Running.
    /// </summary>
    void Crash()
    {
        PlayerData.instance.totalCrash++;
        crash = true;
        LevelManager.instance.OnBikeCrash();
        SoundManger.instance.PlayCrashSound();
        UIManager.instance.hud.PlayCrashEffect();
        _cameraControl.Push();
        GameStateManager.state = GameState.Finished;
        UIManager.instance.hud.GameOver(true);
    }

    public void ShowEnd()
    {
        _cameraControl.ShowEnd();
    }

    /// <summary>
    /// Waits for the end of the frame, then resumes the run and toggles all renderers off and on
    /// five times (blinkCount 0 through 4) at 0.12 s each, about 1.2 s in total, while _isBlink
    /// makes triggers ignored.
    /// </summary>
    IEnumerator StartBlink()
    {
        yield return new  WaitForEndOfFrame();
        GameStateManager.state = GameState.Running;
        int blinkCount = 0;
        _isBlink = true;
        while (blinkCount <= 4)
        {
            for (int i = 0; i < _allRenderers.Length; i++)
            {
                _allRenderers[i].enabled = false;
            }
            yield return new WaitForSeconds(0.12f);

            for (int i = 0; i < _allRenderers.Length; i++)
            {
                _allRenderers[i].enabled = true;
            }
            yield return new WaitForSeconds(0.12f);
            blinkCount++;
        }
        _isBlink = false;
    }

    

    /// <summary>
    /// Acts only after a crash: the bike is placed at x 1.5 with its Z kept, and the lean, steering
    /// and handlebar are cleared.
    /// </summary>
    public void ResetCamera()
    {
        if (crash)
        {
            _cameraControl.Reset();
            this._trans.position = new Vector3(1.5f, _initPos.y, posZ);
            lastLocalPos = _trans.localPosition;
            motorRotation = 0f;
            steerAmount = 0f;
            bikeSteer.localRotation = _steerRotation;
            crash = false;
        }
        
    }

    /// <summary>
    /// Converts a km/h string to internal speed units; float.Parse throws on text that is not a
    /// number.
    /// </summary>
    public float GetCurMoveSpeed(string curSpeed)
    {
       
        return float.Parse(curSpeed) / 2.5f;
    }

    public void Reset(float curmoveSpeed = 8f)
    {
        this.ResetCamera();
        this.moveSpeed = curmoveSpeed;
        this.StartCoroutine(this.StartBlink());
    }   

    /// <summary>
    /// Skipped while a shift is pending, so curRpm and the torque hold their last values for the
    /// shift's 0.05 s.
    /// </summary>
    void HandleEngineSimulation()
    {
        if (!changingGear)
        {
            curRpm = GetEngineRPM();

            if (curRpm < MinEngineRPM)
                curRpm = MinEngineRPM;

            if (curGear == 1)
            {
                mEngineRadDiff = 0.0f;
            }
            else
            {
                // The RPM change since the last step is converted to rad/s and clamped to ±10,
                // which caps the inertial torque at ±300.
                mEngineRadDiff = Mathf.Clamp(RpmToRds(curRpm - prevRpm), -10.0f, 10.0f);
            }
            mEngineProducedTorque = CalculateEngineTorque();
            prevRpm = curRpm;
        }
    }

    /// <summary>
    /// Example at curRpm 5000: 523.6 rad/s gives a damping of about 104.9. With gas, the result is
    /// 300 minus the inertial torque; without gas, it is -104.9 minus the inertial torque.
    /// </summary>
    float CalculateEngineTorque()
    {
        float engineRad = RpmToRds(curRpm);

        mEngineDampingTorque = EngineFriction * engineRad + EngineFriction * 1.0f;       

        // Damping is zeroed near idle; since curRpm is floored at MinEngineRPM, this covers idle.
        if (curRpm < MinEngineRPM + 20.0f && curRpm > -MinEngineRPM)
        {
            mEngineDampingTorque = 0.0f;
        }

        if (curGear == 1)
        {
            mEngineInertialTorque = 0.0f;
        }
        else
        {
            mEngineInertialTorque = mEngineRadDiff * 30f;
        }

        float gasFactor = _gasPressed ? 1.0f : 0.0f;

        if (curRpm > MaxEngineRPM || changingGear)
            gasFactor = 0.0f;

        return (MaxEngineTorque + mEngineDampingTorque) * gasFactor - mEngineDampingTorque - mEngineInertialTorque;
    }

    void HandleGear()
    {
        // Starts the shift timer once per shift.
        if (changingGear && !handlingChangingGear)
        {
            handlingChangingGear = true;
            StartCoroutine(HandleChangingGear());
        }

        if (!changingGear && curGear > 1)
        {
            // Example with the defaults: at 100 km/h the wheel RPM is 600, so the needed RPM is
            // 600 * 5.5 * 0.5 = 1650 and the available ratio is 11900 / 1650 ≈ 7.2. GearRatio[3] =
            // 5.955 is not above that, but GearRatio[2] = 18.15 is, so gear 3 is chosen. At 200
            // km/h, GearRatio[3] already exceeds about 3.6, giving gear 4.
            float neededWheelRPM = GetWheelRPM() * FinalGearRatio * GearRpmRatio;

            // At very low speed, no shift is attempted.
            if (neededWheelRPM > 10)
            {
                float availableRatio = (MaxEngineRPM - 100) / neededWheelRPM;

                int bestGear = 2;

                for (int i = GearRatio.Length - 2; i > 1; i--)
                {

                    if (GearRatio[i] > availableRatio)
                    {
                        bestGear = i + 1;
                        break;
                    }
                }

                ShiftGear(bestGear);
            }
        }
    }


    /// <summary>
    /// Clears the shift flags after 0.05 s, which lets HandleEngineSimulation and gear selection
    /// resume.
    /// </summary>
    IEnumerator HandleChangingGear()
    {
        yield return new WaitForSeconds(0.05f);
        changingGear = false;
        handlingChangingGear = false;
    }

    /// <summary>
    /// Out-of-range gears are ignored. mClutchEffect is set on every valid call, even when the gear
    /// is unchanged, which sends GetEngineRPM down its smoothing branch.
    /// </summary>
    void ShiftGear(int gear)
    {
        if (gear < GearRatio.Length && gear >= 0)
        {
            mClutchEffect = true;
            if (gear != curGear)
            {
                curGear = gear;
                changingGear = true;
                handAnimation.Trigger("Cluth");
            }
        }
    }

    /// <summary>
    /// In gear 1 the RPM is integrated from torque. In higher gears it follows the wheel: at 100
    /// km/h in gear 3 the target is 600 * 5.955 * 5.5 * 0.5 ≈ 9826. It snaps when within 1000 and
    /// no clutch flag is set; otherwise it lerps, and both flags clear once within 50.
    /// </summary>
    float GetEngineRPM()
    {
        if (curGear == 1)
        {
            mRpmForInternalUsage = RdsToRpm(mEngineProducedTorque / EngineInertia * Time.deltaTime) + prevRpm;
        }
        else
        {
            float targetRpm = GetWheelRPM() * GearRatio[curGear] * FinalGearRatio * 0.5f;
            if (Mathf.Abs(targetRpm - mRpmForInternalUsage) < 1000.0f && !mClutchRpmSmooth && !mClutchEffect)
            {
                mRpmForInternalUsage = targetRpm;
            }
            else
            {
                mRpmForInternalUsage = Mathf.Lerp(mRpmForInternalUsage, targetRpm, Time.deltaTime * 10.0f);
                this.mClutchRpmSmooth = true;
                if (Mathf.Abs(targetRpm - mRpmForInternalUsage) < 50.0f)
                {
                    this.mClutchRpmSmooth = false;
                    if (this.mClutchEffect)
                    {
                        mClutchEffect = false;
                    }
                }
            }
        }
        return mRpmForInternalUsage;
    }

    public float GetWheelRPM()
    {
        return speedKmh * 6f;
    }

    /// <summary>
    /// Equals GetWheelRPM evaluated at maxSpeed.
    /// </summary>
    public float GetMaxWheelRPM()
    {
        return maxSpeed * 6f * 2.5f;
    }

    /// <summary>
    /// Converts RPM to rad/s (2π / 60).
    /// </summary>
    float RpmToRds(float rpm)
    {
        return rpm * 0.1047197f;
    }

    float RdsToRpm(float rds)
    {
        return rds * 9.5493f;
    }

   
    /// <summary>
    /// Indexed by curGear; filled with defaults in Start when empty.
    /// </summary>
    public float[] GearRatio;
    public float curRpm;
    float mEngineProducedTorque;
    float mEngineDampingTorque;
    float mEngineInertialTorque;
    float mEngineRadDiff;
    float prevRpm;
    float mRpmForInternalUsage;
    bool mClutchEffect;
    bool mClutchRpmSmooth;

    /// <summary>
    /// Set by ShiftGear and cleared 0.05 s later by HandleChangingGear; while set, the engine step
    /// is skipped and gas produces no torque.
    /// </summary>
    bool changingGear = false;
    bool handlingChangingGear;


    /// <summary>
    /// Gear 2 is the starting gear, and HandleGear only runs selection while the gear is above 1.
    /// </summary>
    int curGear = 2;

    [SerializeField]
    public float MinEngineRPM = 1000;
    [SerializeField]
    public float MaxEngineRPM = 12000;
    public float MaxEngineTorque = 300;
    public float GearRpmRatio = 0.5f;
    [SerializeField]
    public float FinalGearRatio = 5.5f;

    float EngineFriction = 0.2f;
    float EngineInertia = 0.5f;

    /// <summary>
    /// Used only in Start to derive acceleration.
    /// </summary>
    float EngineTorqueConstant = 30f;
    float mSpeedTorqueCoeff = 0.00017f;


    #region analogSpeedIndicator
    [SerializeField]
    public Transform analogSpeedIndicator;
    [SerializeField]
    public float analogSpeedIndicatorMaxAngle;
    float _maxAnalogSpeedIndicatorValue;

    Vector3 _initSpeedIndicatorRotation;
    #endregion  
    

    /// <summary>
    /// Draws the bike's origin, its frontLength forward extent and halfWidth to the left, the
    /// extents used in the border and collision checks.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(this.transform.position, 0.05f);     
        
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(this.transform.position, this.transform.position + new Vector3(0f, 0f, this.frontLength));  

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(this.transform.position, this.transform.position + new Vector3(-this.halfWidth, 0f, 0f));
    }
}
