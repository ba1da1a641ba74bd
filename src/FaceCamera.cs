using UnityEngine;

/// <summary>
/// This class can be used to orient a transform to look at a camera <BR />
/// It can also orient multiple GameObject if you want to manually change too much rotation (It still need your original transform shotld you attach that script to a child) 
/// </summary>
public class FaceCamera : MonoBehaviour
{
    //The cameras you want to face
    public Camera m_Camera;

    //Optional setting to aplly a specific rotation to several object (usefull for billboards mesh)
    public GameObject[] m_GameObjects;

    /// <summary>
    /// Copies the camera's rotation instead of aiming at its position. Every object ends up
    /// parallel to the view plane.
    /// </summary>
    public void LookAtCamera()
    {
        if (m_Camera == null)
        {
            return;
        }
        // When the list has entries, only those objects turn and this transform is left alone.
        if (m_GameObjects.Length > 0)
        {
            foreach (GameObject go in m_GameObjects)
            {
                go.transform.rotation = m_Camera.transform.rotation;
            }
        }
        else
        {
            transform.rotation = m_Camera.transform.rotation;
        }
    }
}
