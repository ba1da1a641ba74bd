/// <summary>
/// Kart effect kinds; COUNT comes last, so it equals nine, the number of effects.
/// </summary>
public enum KartFxType
{
    Soap,
    DamageHit,
    Damage,
    Skid,
    Shocked,
    Start,
    Break,
    CollectMagnet,
    CollectFreeze,
    COUNT,
}
