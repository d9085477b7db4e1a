using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>Reads the plain CSV config tables under Resources/config (first line a header).</summary>
public static class ConfigTable
{
    /// <summary>The table's rows after the header, each split on commas; blank lines are skipped.</summary>
    public static List<string[]> Rows(string name)
    {
        List<string[]> rows = new List<string[]>();
        string[] lines = Resources.Load<TextAsset>("config/" + name).text.Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length > 0)
            {
                rows.Add(line.Split(','));
            }
        }
        return rows;
    }

    public static int Int(string field)
    {
        return int.Parse(field, CultureInfo.InvariantCulture);
    }

    public static float Float(string field)
    {
        return float.Parse(field, CultureInfo.InvariantCulture);
    }

    /// <summary>A field holding a list such as "120;20;20".</summary>
    public static int[] Ints(string field)
    {
        string[] parts = field.Split(';');
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            values[i] = Int(parts[i]);
        }
        return values;
    }
}
