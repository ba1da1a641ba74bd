/*
 * Shows the player's coin total from ProgressionManager and follows changes through its
 * m_OnCoinsChange event, which is subscribed in Start and removed in OnDestroy. A static reference
 * to the last started instance lets other code call ShowNotEnough without holding the component.
 * m_CurrentCoins keeps the last shown total, so UpdateCoins can tell a gain from a spend.
 */
using DRAVATRO;
using DRAVATRO.Attribute;
using TMPro;
using UnityEngine;

public class CoinsDisplay : MonoBehaviour
{
    public TextMeshProUGUI m_CoinsLabel;

    public Animator m_CoinGainFX;
    
    /// <summary>
    /// Last total written to the label; UpdateCoins compares the new total against it.
    /// </summary>
    int                 m_CurrentCoins      = 0;

    [Header("Not Enough")]
    [AnimatorParameter]
    public int m_NotEnoughCoins;

    /// <summary>
    /// Set by the last instance to run Start, and cleared only by that same instance when it is
    /// destroyed.
    /// </summary>
    private static CoinsDisplay   m_Instance  =   null;

    void Start()
    {
        m_Instance = this;

        ProgressionManager.Instance.m_OnCoinsChange += UpdateCoins;

        m_CoinsLabel.text = ProgressionManager.Instance.Coins.ToString();
        m_CurrentCoins = ProgressionManager.Instance.Coins;
    }

    public void UpdateCoins()
    {
        // Only an increase plays the effect: 120 to 150 triggers it, while 150 to 100 only updates
        // the label.
        if(ProgressionManager.Instance.Coins > m_CurrentCoins)
        {
            m_CoinGainFX.SetTrigger("fxCoins");
        }

        m_CoinsLabel.text = ProgressionManager.Instance.Coins.ToString();
        m_CurrentCoins = ProgressionManager.Instance.Coins;
    }

    private void OnDestroy()
    {
        // Exists is checked first so that destruction does not touch Instance once the manager is
        // gone.
        if(ProgressionManager.Exists())
        {
            ProgressionManager.Instance.m_OnCoinsChange -= UpdateCoins;
        }

        if(m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public void NotEnoughAnimation()
    {
        // Uses the Animator on this object, not m_CoinGainFX.
        this.GetComponent<Animator>().SetTrigger(m_NotEnoughCoins);
    }

    public static void ShowNotEnough()
    {
        if(m_Instance != null)
        {
            m_Instance.NotEnoughAnimation();
        }
    }
}
