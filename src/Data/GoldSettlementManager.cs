using System.Collections.Generic;

/// <summary>A row of config/gold_settlement: gold paid per unit of one run statistic.</summary>
public class GoldSettlementInfo
{
    public int id;
    public float coefficient;
}

/// <summary>The settlement coefficients, in UISettlement's order: distance (per km), overtake, high speed (per s), opposite lane (per s).</summary>
public class GoldSettlementManager
{
    static GoldSettlementManager _instance;
    public static GoldSettlementManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GoldSettlementManager();
            }
            return _instance;
        }
    }

    public List<GoldSettlementInfo> _goldSettlementInfoList = new List<GoldSettlementInfo>();

    GoldSettlementManager()
    {
        foreach (string[] row in ConfigTable.Rows("gold_settlement"))
        {
            GoldSettlementInfo info = new GoldSettlementInfo();
            info.id = ConfigTable.Int(row[0]);
            info.coefficient = ConfigTable.Float(row[2]);
            _goldSettlementInfoList.Add(info);
        }
    }
}
