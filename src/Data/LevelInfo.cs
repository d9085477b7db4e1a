using System;
using System.Collections.Generic;

/// <summary>The kinds of level: Normal is the mission level (reach the distance in time).</summary>
public enum LevelType
{
    Normal,
    Endless,
    TimeTrial,
    Gold,
    LimitSpeed,
}

/// <summary>The time of day a level is ridden at.</summary>
public enum SceneTime
{
    Day,
    Dusk,
    Night,
}

/// <summary>A level group's row from config/levels; distances are metres (world units along +Z), speeds km/h.</summary>
public class LevelInfo
{
    public int group;
    public LevelType levelType;
    public SceneTime sceneTime;
    public int distance;
    public int time;        // starting seconds
    public int passTime;    // seconds added at each stage
    public int stageCount;
    public int taskSpeed;   // high-speed threshold, and LimitSpeed's target average
    public int prize;
    public int prizeFirst;
    public int cashFirst;
    public int luckyTask;
    public int skipCash;

    static Dictionary<int, LevelInfo> _levels;

    /// <summary>The level group's row, or null (the table is loaded on first use).</summary>
    public static LevelInfo GetLevelInfo(int group)
    {
        if (_levels == null)
        {
            _levels = new Dictionary<int, LevelInfo>();
            foreach (string[] row in ConfigTable.Rows("levels"))
            {
                LevelInfo info = new LevelInfo();
                info.group = ConfigTable.Int(row[0]);
                info.levelType = (LevelType)Enum.Parse(typeof(LevelType), row[1]);
                info.sceneTime = (SceneTime)Enum.Parse(typeof(SceneTime), row[2]);
                info.distance = ConfigTable.Int(row[3]);
                info.time = ConfigTable.Int(row[4]);
                info.passTime = ConfigTable.Int(row[5]);
                info.stageCount = ConfigTable.Int(row[6]);
                info.taskSpeed = ConfigTable.Int(row[7]);
                info.prize = ConfigTable.Int(row[8]);
                info.prizeFirst = ConfigTable.Int(row[9]);
                info.cashFirst = ConfigTable.Int(row[10]);
                info.luckyTask = ConfigTable.Int(row[11]);
                info.skipCash = ConfigTable.Int(row[12]);
                _levels[info.group] = info;
            }
        }
        LevelInfo level;
        _levels.TryGetValue(group, out level);
        return level;
    }
}
