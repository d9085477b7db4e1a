using System.Collections.Generic;

/// <summary>A player level's row from config/player_exp: the exp it starts at and its reward.</summary>
public class PlayerExpInfo
{
    public int level;
    public int exp;
    public int gold;
    public int diamond;
}

/// <summary>The player exp table: the player's level from PlayerData.playerExp (level 1 at 0 exp).</summary>
public class PlayerExpManager
{
    static PlayerExpManager _instance;
    public static PlayerExpManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PlayerExpManager();
            }
            return _instance;
        }
    }

    List<PlayerExpInfo> _playerExpInfos = new List<PlayerExpInfo>();

    PlayerExpManager()
    {
        foreach (string[] row in ConfigTable.Rows("player_exp"))
        {
            PlayerExpInfo info = new PlayerExpInfo();
            info.level = ConfigTable.Int(row[0]);
            info.exp = ConfigTable.Int(row[1]);
            info.gold = ConfigTable.Int(row[2]);
            info.diamond = ConfigTable.Int(row[3]);
            _playerExpInfos.Add(info);
        }
    }

    /// <summary>The highest level whose exp the player has reached.</summary>
    public int GetPlayerLevel()
    {
        int exp = PlayerData.instance.playerExp;
        int level = 1;
        foreach (PlayerExpInfo info in _playerExpInfos)
        {
            if (exp >= info.exp && info.level > level)
            {
                level = info.level;
            }
        }
        return level;
    }

    public PlayerExpInfo GetPlayerExpInfoWithLevel(int level)
    {
        return _playerExpInfos.Find(info => info.level == level);
    }
}
