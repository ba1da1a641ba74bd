/// <summary>
/// Kinds of star that a race result can award.
/// </summary>
public enum ResultStarType
{
    BeatCreatorTime,
    First,
    Flawless,
    Completed,
    OnlineBest,
}
