/*
 * Record kept per open window: its instance, transform, sort layer, creation time, ID and depth
 * size.
 */
using UnityEngine;

namespace DRAVATRO.Window
{
    internal class WindowInfo
    {
        public BaseWindow m_Window;
        public RectTransform m_Transform;
        public int m_Layer;
        public float m_TimeCreated;
        public WindowID.ID m_ID;
        public float m_Size;
    }
}
