/// <summary>
/// Track themes; ALL follows the five themes and has the value 5.
/// </summary>
public enum ThemeType
{
    UnderTheBed,
    Carnival,
    Night,
    Space,
    City,
    ALL,
}
