/// <summary>
/// Booster kinds; COUNT comes last, so it equals three, the number of boosters.
/// </summary>
public enum BoosterType
{
    Invincibility,
    Immovable,
    Energize,
    COUNT,
}
