/// <summary>
/// Fixed game settings: the debug switch, the road's edges in x and the km/h to moveSpeed factor.
/// </summary>
public static class GlobalConfig
{
    public const bool DEBUG = false;

    public const float LEFT_BORDER_TERRAIN = -4.5f;
    public const float RIGHT_BORDER_TERRAIN = 4.5f;

    // km/h times this gives moveSpeed units (km/h = moveSpeed * 2.5), so BikeControlEx's
    // "moveSpeed > vehicle.curSpeed + 50 * oneOverMsToKmhFactor" means closing faster than 50 km/h.
    public const float oneOverMsToKmhFactor = 1f / 2.5f;
}
