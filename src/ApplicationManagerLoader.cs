using UnityEngine;
using DRAVATRO;

/// <summary>
/// This class force the instantiation of a GameObject with the applicationManager on scene/level that are launch from editor.<BR />
/// This avoid to duplicate that script across the levels.
/// </summary>
public class ApplicationManagerLoader : MonoBehaviour
{
    //The prefab of our ApplicationManager
    public GameObject m_ApplicationManager;

    /// <summary>
    /// Instantiate runs the new manager's Awake before the next line. So the startup window set
    /// here is seen from Start onward, but not in its Awake.
    /// </summary>
    private void Awake()
    {
        //If no ApplicationManager in our scene
        if (!ApplicationManager.Exists())
        {
            //Then instantiate it
            GameObject obj = Instantiate(m_ApplicationManager);
            obj.GetComponent<ApplicationManager>().m_StartupWindowID = WindowID.ID.None;
        }
        
        //Destroy ourself with the GameObject
        Destroy(gameObject);
    }
}
