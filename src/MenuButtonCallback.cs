/*
 * Keeps a main menu window reference and offers an empty button handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonCallback : MonoBehaviour
{
    public MainMenuWindow m_Window;

    public void EnableMenuButton(int _type)
    {
    }
}
