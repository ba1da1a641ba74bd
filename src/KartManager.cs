/*
 * Holds the two karts for a race, the player's at index 0 and a random opponent at index 1, and
 * finds goldfish info by name.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;

public class KartManager : Singleton<KartManager>
{
    public KartData m_KartData;
    public GoldfishData m_GoldfishData;

    private KartItem[] m_SelectedVehicles = new KartItem[2];


    /// <summary>
    /// The opponent is drawn from karts with a different goldfish and an enabled release. Integer
    /// Random.Range excludes its upper bound, so this needs a non-empty list.
    /// </summary>
    public void SelectVehicle(string i_KartID)
    {
        m_SelectedVehicles[0] = m_KartData.GetKart(i_KartID);
        
        //Get random enemy
        List<KartItem> m_List = new List<KartItem>();
        foreach (var item in m_KartData.m_KartList)
        {
            if (item.m_GoldfishName != m_SelectedVehicles[0].m_GoldfishName && ProgressionManager.Instance.IsReleaseEnabled(item.m_Release))
            {
                m_List.Add(item);
            }
        }

        int l_Number = Random.Range(0, m_List.Count);
        m_SelectedVehicles[1] = m_List[l_Number];
    }

    /// <summary>
    /// Returns the stored array itself, not a copy.
    /// </summary>
    public KartItem[] GetKarts()
    {
        return m_SelectedVehicles;
    }

    /// <summary>
    /// Returns null when no goldfish name matches.
    /// </summary>
    public GoldfishData.GoldfishInfo GetGoldfish(KartItem i_Kart)
    {
        foreach (var item in m_GoldfishData.m_GoldfishList)
        {
            if (item.m_Name == i_Kart.m_GoldfishName)
                return item;
        }

        return null;
    }
}
