public enum UIControlState
{
    Main,
}

/// <summary>
/// Which menu the garage scene opens on (HUD sets Main when leaving a level).
/// </summary>
public static class UIController
{
    public static UIControlState controlState = UIControlState.Main;
}
