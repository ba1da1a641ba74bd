/// <summary>
/// Ways an item becomes unlocked: from the start, or through coins, daily, quest, code or level.
/// </summary>
public enum UnlockState
{
    FromStart,
    ByCoins,
    ByDaily,
    ByQuest,
    ByCode,
    ByLevel,
}
