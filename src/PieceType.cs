/// <summary>
/// Circuit piece categories with explicit values; 3 and 5 are unassigned, and NONE is 8.
/// </summary>
public enum PieceType
{
    Start = 0,
    Straight = 1,
    Curve = 2,
    Stunt = 4,
    Peril = 6,
    Decor = 7,
    NONE = 8,
}
