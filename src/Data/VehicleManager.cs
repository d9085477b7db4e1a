using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>The three bike attributes, in the order of the garage's bars and upgrade items.</summary>
public enum VehicleAttr
{
    Speed = 0,
    Security = 1,
    Handling = 2,
}

/// <summary>A bike's config row from config/vehicles: price, level needed, revives and attribute ranges.</summary>
public class VehicleCfgInfo
{
    public int id;
    public string name;
    public int gold;
    public int level;
    public int life;
    public int[] startAttr;
    public int[] maxAttr;
    // A float, so the ride's attribute (BikeControlEx.GetCurAttr) divides in float as the garage does.
    public float[] maxLevelAttr;

    /// <summary>A newly owned bike of this kind, every attribute at level 0.</summary>
    public VehicleInfo CreateVehicle()
    {
        VehicleInfo info = new VehicleInfo();
        info.id = id;
        info.cfg = this;
        for (int i = 0; i < 3; i++)
        {
            info.attrLevel[i] = 0;
        }
        info.CalcAttr();
        return info;
    }
}

/// <summary>An owned bike: its attribute levels (saved) and the attribute values they give.</summary>
public class VehicleInfo
{
    public int id;
    public ObscuredInt[] attrLevel = new ObscuredInt[3];
    public float[] attr = new float[3];
    public VehicleCfgInfo cfg;

    /// <summary>Same formula as GaragePanel.OnLevelUp: linear from startAttr at level 0 to maxAttr at maxLevelAttr.</summary>
    public void CalcAttr()
    {
        for (int i = 0; i < 3; i++)
        {
            attr[i] = cfg.startAttr[i] + (cfg.maxAttr[i] - cfg.startAttr[i]) * (int)attrLevel[i] / cfg.maxLevelAttr[i];
        }
    }

    /// <summary>Writes the id and the three attribute levels.</summary>
    public void Save(BinaryWriter buffer)
    {
        buffer.Write(id);
        for (int i = 0; i < 3; i++)
        {
            buffer.Write((int)attrLevel[i]);
        }
    }

    /// <summary>Reads back what Save wrote; cfg and attr come from the vehicle table.</summary>
    public static VehicleInfo Load(BinaryReader buffer)
    {
        VehicleInfo info = VehicleManager.instance.GetVehicleInfo(buffer.ReadInt32()).CreateVehicle();
        for (int i = 0; i < 3; i++)
        {
            info.attrLevel[i] = buffer.ReadInt32();
        }
        info.CalcAttr();
        return info;
    }
}

/// <summary>A row of config/vehicle_levelup: the gold each attribute costs to reach this level.</summary>
public class VehicleLevelUpInfo
{
    public int vehicleId;
    public int level;
    public int[] consumeGold;
}

/// <summary>The bike and level-up tables, and what the player can buy or upgrade with them.</summary>
public class VehicleManager
{
    // Sold by in-app purchase, not for gold (GaragePanel's carfive and carten).
    static readonly int[] IAP_VEHICLES = { 5, 10 };

    static VehicleManager _instance;
    public static VehicleManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VehicleManager();
            }
            return _instance;
        }
    }

    public List<VehicleCfgInfo> _vehicleInfos = new List<VehicleCfgInfo>();
    Dictionary<int, VehicleLevelUpInfo> _levelUpInfos = new Dictionary<int, VehicleLevelUpInfo>();

    VehicleManager()
    {
        foreach (string[] row in ConfigTable.Rows("vehicles"))
        {
            VehicleCfgInfo cfg = new VehicleCfgInfo();
            cfg.id = ConfigTable.Int(row[0]);
            cfg.name = row[1];
            cfg.gold = ConfigTable.Int(row[2]);
            cfg.level = ConfigTable.Int(row[3]);
            cfg.life = ConfigTable.Int(row[4]);
            cfg.startAttr = ConfigTable.Ints(row[5]);
            cfg.maxAttr = ConfigTable.Ints(row[6]);
            cfg.maxLevelAttr = System.Array.ConvertAll(ConfigTable.Ints(row[7]), level => (float)level);
            _vehicleInfos.Add(cfg);
        }
        foreach (string[] row in ConfigTable.Rows("vehicle_levelup"))
        {
            VehicleLevelUpInfo info = new VehicleLevelUpInfo();
            info.vehicleId = ConfigTable.Int(row[0]);
            info.level = ConfigTable.Int(row[1]);
            info.consumeGold = ConfigTable.Ints(row[2]);
            _levelUpInfos[info.vehicleId * 1000 + info.level] = info;
        }
    }

    public VehicleCfgInfo GetVehicleInfo(int id)
    {
        return _vehicleInfos.Find(cfg => cfg.id == id);
    }

    /// <summary>The bike a new player rides.</summary>
    public VehicleCfgInfo GetNewBieVehicleInfo()
    {
        return GetVehicleInfo(1);
    }

    static bool IsIapVehicle(int id)
    {
        return System.Array.IndexOf(IAP_VEHICLES, id) >= 0;
    }

    /// <summary>The free-trial bike: the cheapest gold-sold bike the player doesn't own above the bike in use, or null.</summary>
    public VehicleCfgInfo GetFreeVehicleInfo()
    {
        PlayerData data = PlayerData.instance;
        VehicleCfgInfo free = null;
        foreach (VehicleCfgInfo cfg in _vehicleInfos)
        {
            if (cfg.id > data.curUseVehicle && !IsIapVehicle(cfg.id) && data.GetBoughtVehicle(cfg.id) == null
                && (free == null || cfg.gold < free.gold))
            {
                free = cfg;
            }
        }
        return free;
    }

    /// <summary>The bike whose level equals the player's current level, or null.</summary>
    public VehicleCfgInfo GetVehicleInfoWithPlayerExp()
    {
        int level = PlayerExpManager.instance.GetPlayerLevel();
        return _vehicleInfos.Find(cfg => cfg.level == level);
    }

    /// <summary>The cost of raising the bike's attributes to this level, or null past the top level.</summary>
    public VehicleLevelUpInfo GetLevelUpInfo(int vehicleId, int level)
    {
        VehicleLevelUpInfo info;
        _levelUpInfos.TryGetValue(vehicleId * 1000 + level, out info);
        return info;
    }

    /// <summary>True when the gold covers the next level of some attribute of the bike in use.</summary>
    public bool CanUpGrade()
    {
        VehicleInfo vehicle = PlayerData.instance.curVehicle;
        if (vehicle == null)
        {
            return false;
        }
        for (int i = 0; i < 3; i++)
        {
            VehicleLevelUpInfo info = GetLevelUpInfo(vehicle.id, (int)vehicle.attrLevel[i] + 1);
            if (info != null && info.consumeGold[i] <= PlayerData.instance.gold)
            {
                return true;
            }
        }
        return false;
    }

    public bool canLevelUpCurVehicle
    {
        get { return CanUpGrade(); }
    }

    /// <summary>True when a gold-sold bike not owned is affordable and its level is reached (or a key opens it).</summary>
    public bool CanBuyCar()
    {
        PlayerData data = PlayerData.instance;
        int playerLevel = PlayerExpManager.instance.GetPlayerLevel();
        foreach (VehicleCfgInfo cfg in _vehicleInfos)
        {
            if (!IsIapVehicle(cfg.id) && data.GetBoughtVehicle(cfg.id) == null && data.gold >= cfg.gold
                && (playerLevel >= cfg.level || data.unlockMotorKey > 0))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>True when a glove not owned is affordable.</summary>
    public bool CanBuyGlove()
    {
        foreach (GloveCfgInfo glove in GloveManager.instance._gloveInfos)
        {
            if (PlayerData.instance.GetBoughtGlove(glove.id) == null && PlayerData.instance.gold >= glove.price)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Instantiates the bike's model "motors/motor_id" with these angles and keeps it as the preview.</summary>
    public GameObject LoadPreviewModel(VehicleCfgInfo cfg, Vector3 rotation)
    {
        GameObject motor = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("motors/motor_" + cfg.id));
        motor.transform.localEulerAngles = rotation;
        PlayerData.instance.curPreviewMotor = motor;
        return motor;
    }
}
