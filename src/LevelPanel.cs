/*
 * One level button inside a WorldPanel. UpdatePanel puts it in one of three states: completed,
 * which shows the three stars from its saved LevelProgression; current, which is the unlocked
 * world and level; or locked. Backgrounds and number sprites come from the world panel's window.
 * Clicking a locked level plays the locked sound and animation, and clicking any other level
 * passes it to the world panel.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;
using UnityEngine;
using UnityEngine.UI;

public class LevelPanel : MonoBehaviour 
{
    [Header("Level Panel")]
    public DRAVATRO.UI.EventButton   m_Button;
    public Image                m_LabelLevel;
    public GameObject           m_NextLevelFX;

    /// <summary>
    /// Animator parameter id, triggered on the panel's own Animator when a locked level is clicked.
    /// </summary>
    [AnimatorParameter]
    public int                  m_Locked;

    [Header("Background")]
    public Image                m_BgUnlock;
    public GameObject           m_BgLock;

    [Header("Stars")]
    public Image[]              m_Stars;
    public Sprite               m_StarOFF;
    public Sprite               m_StarON;

    // PRIVATE
    private int                 m_Level;
    private WorldPanel          m_WorldPanel;
    /// <summary>
    /// Null when the level has no saved progress; UpdatePanel then treats the level as not
    /// completed.
    /// </summary>
    private ProgressionManager.LevelProgression     m_LevelProgression;

    public void SetupPanel(int i_Level, ProgressionManager.LevelProgression i_LevelProgression, WorldPanel i_WorldPanel)
    {
        m_WorldPanel = i_WorldPanel;
        m_Level = i_Level;
        m_LevelProgression = i_LevelProgression;

        UpdatePanel();
    }

    public void UpdatePanel()
    {
        // Completion is checked before the unlocked world and level, so it takes priority.
        if(m_LevelProgression != null && m_LevelProgression.m_Completed)
        {
            SetUnlockedLevel();
        }
        else
        {
            // With UnlockedWorld 2 and UnlockedLevel 3, only level 3 of world 2 counts as current;
            // every other uncompleted level is locked.
            if(m_WorldPanel.World == ProgressionManager.Instance.UnlockedWorld && m_Level == ProgressionManager.Instance.UnlockedLevel)
            {
                SetCurrentLevel();
            }
            else
            {
                SetLockLevel();
            }
        }
    }

    private void SetCurrentLevel()
    {
        m_BgUnlock.sprite = m_WorldPanel.Window.GetLevelBackgroud(m_WorldPanel.World);
        m_BgUnlock.gameObject.SetActive(true);

        m_BgLock.SetActive(false);

        // Passing true to GetNumber selects the unlocked number sprite; locked levels pass false.
        m_LabelLevel.sprite = m_WorldPanel.Window.GetNumber(m_Level, true);
        m_NextLevelFX.SetActive(true);

        // The current level shows all its stars, each set to the empty sprite.
        foreach(Image star in m_Stars)
        {
            star.enabled = true;
            star.sprite = m_StarOFF;
        }
    }

    private void SetLockLevel()
    {
        m_BgUnlock.gameObject.SetActive(false);
        m_BgLock.SetActive(true);

        m_LabelLevel.sprite = m_WorldPanel.Window.GetNumber(m_Level, false);
        m_NextLevelFX.SetActive(false);

        foreach(Image star in m_Stars)
        {
            star.enabled = false;
        }
    }

    private void SetUnlockedLevel()
    {
        m_BgUnlock.sprite = m_WorldPanel.Window.GetLevelBackgroud(m_WorldPanel.World);
        m_BgUnlock.gameObject.SetActive(true);
        m_BgLock.SetActive(false);

        m_LabelLevel.sprite = m_WorldPanel.Window.GetNumber(m_Level, true);
        m_NextLevelFX.SetActive(false);

        foreach(Image star in m_Stars)
        {
            star.enabled = true;
        }

        // Star slots are fixed: index 0 is beat creator time, 1 is m_StarFirst and 2 is flawless,
        // so m_Stars needs at least three entries.
        m_Stars[0].sprite = (m_LevelProgression.m_StarBeatCreatorTime) ? m_StarON : m_StarOFF;
        m_Stars[1].sprite = (m_LevelProgression.m_StarFirst) ? m_StarON : m_StarOFF;
        m_Stars[2].sprite = (m_LevelProgression.m_StarFlawless) ? m_StarON : m_StarOFF;
    }

    public void OnClick_Level()
    {
        // Reads the lock background instead of stored state, so the click follows whatever
        // UpdatePanel last set.
        if(m_BgLock.activeInHierarchy)
        {
            AudioManager.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_item_locked);
            this.GetComponent<Animator>().SetTrigger(m_Locked);
        }
        else
        {
            m_WorldPanel.OnSelectPanel(m_Level);
            AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);
        }
    }
}
