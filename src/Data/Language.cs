using System.Collections.Generic;

/// <summary>Text ids the code names, into config/texts.</summary>
public enum TextIdType
{
    PublicTip = 100,   // no video to watch right now
}

/// <summary>The text table: GetText(id) gives the shown text (a text may hold commas).</summary>
public class Language
{
    static Language _instance;
    public static Language instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Language();
            }
            return _instance;
        }
    }

    Dictionary<int, string> _texts = new Dictionary<int, string>();

    Language()
    {
        foreach (string[] row in ConfigTable.Rows("texts"))
        {
            _texts[ConfigTable.Int(row[0])] = string.Join(",", row, 1, row.Length - 1);
        }
    }

    /// <summary>The text, or an empty string for an unknown id.</summary>
    public string GetText(int id)
    {
        string text;
        return _texts.TryGetValue(id, out text) ? text : string.Empty;
    }
}
