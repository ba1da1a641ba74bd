/// <summary>
/// Sources of speed multipliers; COUNT comes last, so it equals four, the number of sources.
/// </summary>
public enum SpeedMultiplierType
{
    Boost,
    CurveBoost,
    Soap,
    SlowDown,
    COUNT,
}
