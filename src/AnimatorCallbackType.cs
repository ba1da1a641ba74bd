/// <summary>
/// Kinds of animator event that a callback can be tied to.
/// </summary>
public enum AnimatorCallbackType
{
    Percentage,
    EnterState,
    ExitState,
    StartAnim,
    EndAnim,
}
