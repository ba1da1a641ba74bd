/*
 * Declares mission type and tier IDs as nested enums, where NONE is 0 and the other values start
 * at 2.
 */
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Serialization;

public class MissionTypeID
{
    public enum ID
    {
        NONE = 0,
        Type_01 = 2,
        Type_02 = 3,
    }
}

public class MissionTierID
{
    public enum ID
    {
        NONE = 0,
        Tier_01 = 2,
        Tier_02 = 3,
        Tier_03 = 4,
    }
}
