// Stand-in for the channel build's switch class: mfy1 comes from the GAME_CHANNEL_MFY1 setting.
using System;

/// <summary>Channel switch: GAME_CHANNEL_MFY1 "0" or "false" turns mfy1 off; default on.</summary>
public class MyTween
{
    public bool mfy1;

    public MyTween()
    {
        string value = Environment.GetEnvironmentVariable("GAME_CHANNEL_MFY1");
        mfy1 = !(value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase));
    }
}
