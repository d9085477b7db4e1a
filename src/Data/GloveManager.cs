using System.Collections.Generic;

/// <summary>A glove's config row from config/gloves: its texture name and gold price.</summary>
public class GloveCfgInfo
{
    public int id;
    public string texture;
    public int price;
}

/// <summary>The glove table (glove 1 is free, the starting glove).</summary>
public class GloveManager
{
    static GloveManager _instance;
    public static GloveManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GloveManager();
            }
            return _instance;
        }
    }

    public List<GloveCfgInfo> _gloveInfos = new List<GloveCfgInfo>();

    GloveManager()
    {
        foreach (string[] row in ConfigTable.Rows("gloves"))
        {
            GloveCfgInfo glove = new GloveCfgInfo();
            glove.id = ConfigTable.Int(row[0]);
            glove.texture = row[1];
            glove.price = ConfigTable.Int(row[2]);
            _gloveInfos.Add(glove);
        }
    }

    public GloveCfgInfo GetGloveInfo(int id)
    {
        return _gloveInfos.Find(glove => glove.id == id);
    }
}
