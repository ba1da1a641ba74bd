/// <summary>
/// Power-up kinds; COUNT comes last, so it equals three, the number of power-ups.
/// </summary>
public enum PowerUpType
{
    SpeedModifier,
    Magnet,
    Freezer,
    COUNT,
}
