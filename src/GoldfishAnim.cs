/// <summary>
/// Goldfish animation triggers, with separate left and right versions for the hurt and peril
/// animations.
/// </summary>
public enum GoldfishAnim
{
    Start,
    Finish,
    HitObstacle,
    Scared,
    WipeOutStart,
    WipeOutEnd,
    HurtLeft,
    HurtRight,
    PerilLeft_Magnet,
    PerilLeft_Bubble,
    PerilLeft_Police,
    PerilRight_Magnet,
    PerilRight_Bubble,
    PerilRight_Police,
    ShopSelected,
    TutoOut,
}
