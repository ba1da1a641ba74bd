/*
 * References to one help page's title, image and description widgets.
 */
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HelpPanel : MonoBehaviour
{
    public TextMeshProUGUI  m_LabelTitle;
    public Image            m_Image;
    public TextMeshProUGUI  m_LabelDescription;
}
