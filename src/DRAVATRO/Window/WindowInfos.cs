/*
 * Asset table pairing window IDs with loadable resources by list position; GetWindow loads the
 * asset at the index of the first matching ID, or returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Window
{
    public class WindowInfos : ScriptableObject
    {
        public List<WindowID.ID> m_Ids;
        public List<ResourcesAsset> m_Assets;

        public Object GetWindow(WindowID.ID iId)
        {
            int lIndex = m_Ids.IndexOf(iId);

            if (lIndex != -1)
            {
                return m_Assets[lIndex].Load();
            }

            return null;
        }
    }
}
