/*
 * Builds the level panels of one world and refreshes them. SetupPanel sizes the connectors from
 * whether the next world is enabled and from the screen aspect, then creates four panels under
 * each entry of m_Parents and assigns level indexes in the order of m_LEVEL_INDEXES. UpdatePanels
 * later resets each panel with fresh progression data, so it must run after SetupPanel. Panels
 * report a selection back to the window through OnSelectPanel.
 */
using DRAVATRO;
using System.Collections.Generic;
using UnityEngine;

public class WorldPanel : MonoBehaviour
{
    [Header("World Panel")]
    public GameObject   m_LevelPanel;
    public Transform[]  m_Parents;

    public RectTransform m_ConnectorLeftPart;
    public RectTransform m_ConnectorRightPart;

    private List<LevelPanel> m_LevelPanels;
    private static int       m_LEVEL_BY_ROW = 4;
    /// <summary>
    /// Maps creation order to level index: the second row runs 7 down to 4, so levels snake back
    /// and forth across rows; with 12 entries, m_Parents can hold at most three rows.
    /// </summary>
    private static int[]     m_LEVEL_INDEXES = { 0, 1, 2, 3, 7, 6, 5, 4, 8, 9, 10, 11 };

    private int                 m_World;
    public  int                 World   { get { return m_World; } }

    private LevelSelectorWindow m_Window;
    public  LevelSelectorWindow Window  { get { return m_Window; } }

    public void SetupPanel(int i_World, LevelSelectorWindow i_Window)
    {
        m_World     = i_World;
        m_Window    = i_Window;

        // Graphical stuffs
        if (ProgressionManager.Instance.m_ProgressionData.IsWorldEnabled(i_World + 1) == true)
        {
            // Wider screens get longer connectors: an aspect of 2.0 or more gives 250, 1.7 or more
            // gives 200, and anything else gives 82; the height is kept.
            if(WindowManager.Instance.UICamera.aspect >= 2.0f)
            {
                m_ConnectorLeftPart.sizeDelta = new Vector2(250.0f, m_ConnectorLeftPart.rect.height);
                m_ConnectorRightPart.sizeDelta = new Vector2(250.0f, m_ConnectorRightPart.rect.height);
            }
            else if (WindowManager.Instance.UICamera.aspect >= 1.7)
            {
                m_ConnectorLeftPart.sizeDelta = new Vector2(200.0f, m_ConnectorLeftPart.rect.height);
                m_ConnectorRightPart.sizeDelta = new Vector2(200.0f, m_ConnectorRightPart.rect.height);
            }
            else
            {
                m_ConnectorLeftPart.sizeDelta = new Vector2(82.0f, m_ConnectorLeftPart.rect.height);
                m_ConnectorRightPart.sizeDelta = new Vector2(82.0f, m_ConnectorRightPart.rect.height);
            }
        }
        else
        {
            // When the next world is not enabled, the left connector is hidden and the right one
            // keeps its layout size.
            m_ConnectorLeftPart.gameObject.SetActive(false);
        }

        m_LevelPanels = new List<LevelPanel>();

        int cpt = 0;
        int[] indexes = m_LEVEL_INDEXES;

        for(int i = 0; i < m_Parents.Length; i++)
        {
            for(int j = 0; j < m_LEVEL_BY_ROW; j++)
            {
                LevelPanel panel = CreateLevelPanel(m_Parents[i]);
                panel.SetupPanel(indexes[cpt], ProgressionManager.Instance.GetLevel(m_World, indexes[cpt]), this);
                m_LevelPanels.Add(panel);
                cpt++;
            }
        }
    }

    public void UpdatePanels()
    {
        int i = 0;
        foreach(LevelPanel panel in m_LevelPanels)
        {
            // Panels are listed in SetupPanel's snake order, so each keeps the level it was built with.
            panel.SetupPanel(m_LEVEL_INDEXES[i], ProgressionManager.Instance.GetLevel(m_World, m_LEVEL_INDEXES[i]), this);
            i++;
        }
    }

    private LevelPanel CreateLevelPanel(Transform i_Parent)
    {
        GameObject obj = Instantiate(m_LevelPanel);
        Transform transform = obj.transform;
        // Passing false keeps the prefab's local layout instead of its world placement under the
        // new parent.
        transform.SetParent(i_Parent, false);
        transform.localScale = Vector3.one;
        return obj.GetComponent<LevelPanel>();
    }

    public void OnSelectPanel(int i_Level)
    {
        m_Window.SelectLevel(m_World, i_Level);
    }
}
