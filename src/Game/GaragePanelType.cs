/// <summary>
/// The garage's tabs: attribute upgrades, bikes and gloves.
/// </summary>
public enum GaragePanelType
{
    Attribute = 0,
    Bike,
    Glove,
}
