/*
 * Builds the editor's piece palette: one panel per available piece, grouped into scrollable
 * sections by PieceType, with one section visible at a time. At Start, InitPanels creates an
 * m_PiecePanel for each circuit piece that has a type, fits the loaded circuit's theme or all
 * themes, and belongs to an enabled release. It then creates one for each decor piece of that
 * theme. Each panel goes into the lists of the scrollers whose type matches. The section buttons
 * set m_ActiveSection and ShowSection toggles the groups; unlock notices from ProgressionManager
 * make every panel refresh its lock state.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.UI;
using UnityEngine.UI;

public class CircuitPieceDisplay : Singleton<CircuitPieceDisplay>
{
    /// <summary>
    /// One palette section: the PieceType it holds, the group ShowSection toggles, the content rect
    /// panels are parented to, and the toggle ActivateSectionButton enables or disables. PanelList
    /// is filled at runtime by InitPanels.
    /// </summary>
    [Serializable]
    public class PieceScroller
    {
        public PieceType m_Type;
        public GameObject m_Group;
        public Scrollbar m_Scrollbar;
        public RectTransform m_Content;
        public EventToggle m_SectionToggle;

        private List<PiecePanel> m_PanelList = new List<PiecePanel>();
        public List<PiecePanel> PanelList
        {
            get { return m_PanelList; }
            set { m_PanelList = value; }
        }
    }

    [Header("Circuit Piece")]
    public List<PieceScroller> m_PieceScroller;

    public GameObject m_PiecePanel;

    /// <summary>
    /// Holds PieceType's default (zero) value until a section button is pressed, so Start first
    /// shows the scroller of that type.
    /// </summary>
    PieceType m_ActiveSection;

    private void Start()
    {
        InitPanels();
        ShowSection();

        // The handler is subscribed only after the panels exist. OnDestroy removes it only if the
        // ProgressionManager singleton still exists.
        Singleton<ProgressionManager>.Instance.m_OnPieceUnlock += OnPieceUnlock;
    }

    public override void OnDestroy()
    {
        if (Singleton<ProgressionManager>.Exists())
        {
            Singleton<ProgressionManager>.Instance.m_OnPieceUnlock -= OnPieceUnlock;
        }
        base.OnDestroy();
    }

    private void OnPieceUnlock()
    {
        for (int i = 0; i < m_PieceScroller.Count; i++)
        {
            for(int j = 0; j < m_PieceScroller[i].PanelList.Count; j++)
            {
                m_PieceScroller[i].PanelList[j].UpdateLock();
            }
        }
    }

    void InitPanels()
    {
        GameObject prefab;
        PiecePanel panel;
        List<CircuitPieceItem> dataList = Singleton<DataManager>.Instance.m_CircuitPieceData.m_CircuitPieceDatas;
        // List.Sort reorders DataManager's own list in place, not a copy.
        dataList.Sort(SortPieces);
        
        for (int pdCounter = 0; pdCounter < dataList.Count; pdCounter++)
        {
            // A piece gets no panel if it fails any of three filters: it must have a real type, a
            // theme of ALL or the loaded circuit's theme, and an enabled release.
            if (dataList[pdCounter].m_PieceType != PieceType.NONE)
            {
                if (dataList[pdCounter].m_PieceTheme == ThemeType.ALL || dataList[pdCounter].m_PieceTheme == Singleton<CircuitLoader>.Instance.m_CurrentCircuitData.m_Theme)
                {
                    if (Singleton<ProgressionManager>.Instance.IsReleaseEnabled(dataList[pdCounter].m_Release))
                    {
                        prefab = Instantiate(m_PiecePanel) as GameObject;
                        panel = prefab.GetComponent<PiecePanel>();

                        panel.Data = dataList[pdCounter];
                        panel.Init(dataList[pdCounter].m_PieceType);

                        // The panel is added to each scroller whose type matches. If none matches,
                        // the panel is still instantiated but belongs to no section.
                        for (int i = 0; i < m_PieceScroller.Count; i++)
                        {
                            if (m_PieceScroller[i].m_Type == dataList[pdCounter].m_PieceType)
                            {
                                m_PieceScroller[i].PanelList.Add(panel);
                                // Passing false to SetParent keeps the prefab's local layout
                                // values rather than its world position; the scale is then reset
                                // to 1.
                                prefab.transform.SetParent(m_PieceScroller[i].m_Content, false);
                                prefab.transform.localScale = Vector3.one;
                            }
                        }
                    }
                }
            }
        }

        // Decor pieces arrive already filtered by theme, skip the type and release checks, and are
        // all given PieceType.Decor.
        List<DecorPieceItem> decorList = Singleton<DataManager>.Instance.m_DecorPieceData.GetDecorPieceByTheme(Singleton<CircuitLoader>.Instance.m_CurrentCircuitData.m_Theme);
        decorList.Sort(SortPieces);

        for (int pdCounter = 0; pdCounter < decorList.Count; pdCounter++)
        {
            prefab = Instantiate(m_PiecePanel) as GameObject;
            panel = prefab.GetComponent<PiecePanel>();

            panel.Data = decorList[pdCounter];
            panel.Init(PieceType.Decor);

            for (int i = 0; i < m_PieceScroller.Count; i++)
            {
                if (m_PieceScroller[i].m_Type == PieceType.Decor)
                {
                    m_PieceScroller[i].PanelList.Add(panel);
                    prefab.transform.SetParent(m_PieceScroller[i].m_Content, false);
                    prefab.transform.localScale = Vector3.one;
                }
            }
        }
    }

    private int SortPieces(CircuitPieceItem i_A, CircuitPieceItem i_B)
    {
        // Subtracting enum values orders pieces by the type's numeric value first, then by
        // m_EditorOrder. For example, equal types with orders 3 and 7 give a negative result, so 3
        // comes first.
        int perType = i_A.m_PieceType - i_B.m_PieceType;
        if (perType != 0)
        {
            return perType;
        }
        else
        {
            return i_A.m_EditorOrder.CompareTo(i_B.m_EditorOrder);
        }
    }

    private int SortPieces(DecorPieceItem i_A, DecorPieceItem i_B)
    {
        return i_A.m_EditorOrder.CompareTo(i_B.m_EditorOrder);
    }

    public void ActivateSectionButton(bool i_Active)
    {
        for (int i = 0; i < m_PieceScroller.Count; i++)
        {
            // Only turns the toggle components on or off; which section is shown does not change.
            m_PieceScroller[i].m_SectionToggle.enabled = i_Active;
        }
    }

    void ShowSection()
    {
        for (int i = 0; i < m_PieceScroller.Count; i++)
        {
            m_PieceScroller[i].m_Group.SetActive(m_PieceScroller[i].m_Type == m_ActiveSection);
        }
    }

    PieceScroller CurrentPieceScroller(PieceType i_Section)
    {
        // Returns the first scroller of that type, or null if there is none.
        return m_PieceScroller.Find(elem => (elem.m_Type == i_Section));
    }

    public void OnClick_SectionStart()
    {
        // Ignored while PieceConstruct.m_MouseDownPiece is non-null; every section handler below
        // has the same guard.
        if(PieceConstruct.m_MouseDownPiece == null)
        {
            m_ActiveSection = PieceType.Start;
            ShowSection();
        }
    }

    public void OnClick_SectionStraight()
    {
        if (PieceConstruct.m_MouseDownPiece == null)
        {
            m_ActiveSection = PieceType.Straight;
            ShowSection();
        }
    }

    public void OnClick_SectionCurve()
    {
        if (PieceConstruct.m_MouseDownPiece == null)
        {
            m_ActiveSection = PieceType.Curve;
            ShowSection();
        }
    }

    public void OnClick_SectionStunt()
    {
        if (PieceConstruct.m_MouseDownPiece == null)
        {
            m_ActiveSection = PieceType.Stunt;
            ShowSection();
        }
    }

    public void OnClick_SectionPeril()
    {
        if (PieceConstruct.m_MouseDownPiece == null)
        {
            m_ActiveSection = PieceType.Peril;
            ShowSection();
        }
    }

    public void OnClick_SectionDecor()
    {
        if (PieceConstruct.m_MouseDownPiece == null)
        {
            m_ActiveSection = PieceType.Decor;
            ShowSection();
        }
    }

}
