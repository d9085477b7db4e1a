/// <summary>
/// Where the bike struck a car: from behind, or on the bike's left or right side.
/// </summary>
public enum HitLocation
{
    Back,
    Left,
    Right,
}
