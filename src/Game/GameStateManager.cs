using System;

public enum GameState
{
    Running,
    Finished,
}

public enum ControllerType
{
    Touch,
    GSensor,
}

/// <summary>
/// The game's shared switches: whether the race is running, sound on or off, and the steering mode.
/// </summary>
public static class GameStateManager
{
    // Finished outside a race, during the countdown and while paused; Running while racing.
    public static GameState state = GameState.Finished;
    public static bool enableSound = true;
    public static ControllerType controllerType = ControllerType.Touch;
    // Called when the steering mode changes (the HUD swaps its touch and tilt controls).
    public static Action onChangeControllerType;
}
