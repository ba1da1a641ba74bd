/*
 * Lays out one day's tile in the daily reward strip. Past days get the past background and a
 * collected mark. The current day switches to its own widget set and moves to the end of its
 * parent's children. Future days get the future background. The tile then shows either a coin
 * amount or a preview of the rewarded item, which is looked up first as a kart, then as a circuit
 * piece, then as a decor piece. DisplayCollectedFX is a separate call that plays the collected
 * effect.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardElement : MonoBehaviour
{
    public GameObject       m_CurrentDayElement;
    public GameObject       m_OtherDayElement;
    public Image            m_Background;
    public Animator         m_CurrentRewardFX;

    [Header("Collected")]
    public GameObject       m_CollectedGO;
    public GameObject       m_CollectedFX;

    [Header("Coins")]
    public GameObject       m_CoinsGO;
    public TextMeshProUGUI  m_LabelCoins;

    public GameObject       m_CurrentCoinsGO;
    public TextMeshProUGUI  m_CurrentLabelCoins;

    [Header("Item")]
    public GameObject       m_ItemGO;
    public TextMeshProUGUI  m_LabelNew;
    public Transform        m_KartPos;
    public Transform        m_PiecePos;

    public GameObject       m_CurrentItemGO;
    public TextMeshProUGUI  m_CurrentLabelNew;
    public Transform        m_CurrentKartPos;
    public Transform        m_CurrentPiecePos;

    private DailyRewardManager.DailyReward  m_Reward;

    /// <summary>
    /// i_rewardindex and i_currentDay are compared as positions in the same day sequence; the
    /// reward is stored before the preview setup reads it.
    /// </summary>
    public void SetupElement(DailyRewardManager.DailyReward i_Reward, int i_rewardindex, int i_currentDay)
    {
        m_Reward = i_Reward;
        m_LabelNew.text = LocalizationManager.Instance.GetString(LocID.id_DailyRewardWindow_New);

        if(i_rewardindex < i_currentDay)
        {
            this.transform.SetSiblingIndex(i_rewardindex);
            m_Background.sprite = DailyRewardManager.Instance.m_PastBackground;
            m_CollectedGO.SetActive(true);
        }
        else if(i_rewardindex == i_currentDay)
        {
            // The oversized index moves the current day after all its siblings, so uGUI draws it
            // over the other tiles.
            this.transform.SetSiblingIndex(9999);
            m_CurrentDayElement.SetActive(true);
            m_OtherDayElement.SetActive(false);
        }
        else
        {
            this.transform.SetSiblingIndex(i_rewardindex);
            m_Background.sprite = DailyRewardManager.Instance.m_FutureBackground;
        }

        GameObject          coinsGO;
        GameObject          itemGO;
        TextMeshProUGUI     labelCoins;
        Transform           kartPos;
        Transform           piecePos;

        // The current day has its own copies of the coin and item widgets, so the rest of the
        // method writes through these locals to whichever set is showing.
        if(i_rewardindex == i_currentDay)
        {
            coinsGO         = m_CurrentCoinsGO;
            itemGO          = m_CurrentItemGO;
            labelCoins      = m_CurrentLabelCoins;
            kartPos         = m_CurrentKartPos;
            piecePos        = m_CurrentPiecePos;
        }
        else
        {
            coinsGO         = m_CoinsGO;
            itemGO          = m_ItemGO;
            labelCoins      = m_LabelCoins;
            kartPos         = m_KartPos;
            piecePos        = m_PiecePos;
        }

        if(m_Reward.m_RewardType == DailyRewardManager.RewardType.Coins)
        {
            coinsGO.SetActive(true);
            itemGO.SetActive(false);

            // For example, an m_Coins of 50 shows "+50".
            labelCoins.text = "+" + m_Reward.m_Coins;
        }
        else
        {
            coinsGO.SetActive(false);
            itemGO.SetActive(true);
            
            // Only the first ID in m_ItemUniqueIDs is previewed, so the list needs at least one
            // entry.
            UnlockableItem          itemData = KartManager.Instance.m_KartData.GetKart(m_Reward.m_ItemUniqueIDs[0]);

            if(itemData != null)
            {
                // Kart results are cast to KartItem to build the model, which is then moved, with
                // all its children, onto the UI layer.
                GameObject   go = ((KartItem)itemData).InstantiateKart(false);

                go.transform.SetParent(kartPos, false);
                go.transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));

                go.transform.localPosition = Vector3.zero;
            }
            else
            {
                // The ID is not a kart, so the same ID is tried against circuit pieces and then
                // against decor pieces.
                itemData = DataManager.Instance.m_CircuitPieceData.GetCircuitPiece(m_Reward.m_ItemUniqueIDs[0]);

                if(itemData == null)
                {
                    itemData = DataManager.Instance.m_DecorPieceData.GetDecorPiece(m_Reward.m_ItemUniqueIDs[0]);
                }

                if(itemData != null)
                {
                    // Decor pieces keep their theme in m_Theme, and circuit pieces keep it in
                    // m_PieceTheme.
                    ThemeType           theme = itemData is DecorPieceItem ? ((DecorPieceItem)itemData).m_Theme : ((CircuitPieceItem)itemData).m_PieceTheme;

                    // ALL is not a single theme, so the preview falls back to UnderTheBed's
                    // material.
                    if(theme == ThemeType.ALL)
                    {
                        theme = ThemeType.UnderTheBed;
                    }

                    // Sets the static material shared by CircuitPiece before instantiating, so the
                    // preview picks up the theme's track material; the static value stays changed
                    // for later use.
                    CircuitPiece.m_StandardMaterial = ProgressionManager.Instance.m_ProgressionData.GetTrackMaterial(theme);

                    GameObject go = itemData.m_Prefab.Instantiate<GameObject>();

                    go.GetComponent<IconInfo>().Apply(piecePos);
                    go.GetComponent<IconInfo>().ClearOfComponent();
                }
            }
        }
    }

    /// <summary>
    /// Shows the collected effect and sends "Stop" to the current-day reward animator.
    /// </summary>
    public void DisplayCollectedFX()
    {
        m_CollectedFX.SetActive(true);
        m_CurrentRewardFX.SetTrigger("Stop");
    }
}
