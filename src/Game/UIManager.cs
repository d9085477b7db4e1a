/// <summary>
/// Holds the live HUD of the level scene (the HUD sets and clears it).
/// </summary>
public class UIManager
{
    public static UIManager instance = new UIManager();

    public HUD hud;
}
