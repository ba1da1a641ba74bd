/*
 * Drives the animator of a fish character that rides in a kart. SetupInKart first puts the kart's
 * hat on the head bone, then reparents the fish under the kart's jFish child with a zeroed local
 * transform. SetDriftBlend and SetAnim turn drift values and GoldfishAnim events into animator
 * parameters: triggers for one-shot reactions, a bool for wipe-out, and a float that picks the
 * variant of a peril animation. Awake caches the Animator, so these calls work only after it has
 * run.
 */
using DRAVATRO.Attribute;
using UnityEngine;

public class Goldfish : MonoBehaviour
{
    private const string CONTROLLER_PATH_IN_GAME    = "Assets/Resources/Controllers/Goldfish/chaSwimmington_InGame.controller";
    private const string CONTROLLER_PATH_SELECTOR   = "Assets/Resources/Controllers/Goldfish/chaSwimmington_Selector.controller";
    private const string CONTROLLER_PATH_TUTORIAL   = "Assets/Resources/Controllers/Goldfish/chaSwimmington_Tuto.controller";
    
    [Header("Animations")]
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_StartTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_FinishTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_DriftLeftTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_DriftRightTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_HurtLeftTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_HurtRightTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_HitObstacleTrigger;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_ScaredTrigger;

    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_DriftBlend;

    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_WipeOutBool;
    
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_PerilLeft;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public int m_PerilRight;
    [ControllerParameter(CONTROLLER_PATH_IN_GAME)]
    public string m_PerilFloat;
    /// <summary>
    /// Written to the peril float to pick the bubble, magnet or police variant of the left or right
    /// peril animation; magnet defaults to 0.
    /// </summary>
    public float m_PerilBubble   = 1;
    public float m_PerilMagnet;
    public float m_PerilPolice   = 4;

    [Header("Selector")]
    [ControllerParameter(CONTROLLER_PATH_SELECTOR)]
    public int m_ShopSelectedTrigger;
    
    [Header("Tuto")]
    [ControllerParameter(CONTROLLER_PATH_TUTORIAL)]
    public int m_TutoOutTrigger;

    [Header("Bones")]
    public Transform m_HeadBone;
    
    private Animator m_GoldfishAnim;

    private void Awake()
    {
        // First Animator found on this object or its children; every animation call goes through
        // it.
        m_GoldfishAnim = GetComponentInChildren<Animator>();
    }

    public void SetupInKart(Transform i_KartTransform, KartItem i_KartData)
    {
        // The hat is attached to the head bone before the fish is moved, so it travels with the
        // fish.
        WearHat(i_KartData);

        // Reparents under the kart's jFish child, then resets local rotation, position and scale
        // so the fish sits exactly on that point.
        transform.SetParent(i_KartTransform.FindDeepChild("jFish", TransformExtensions.CompareType.Equals));
        transform.localEulerAngles = Vector3.zero;
        transform.localPosition    = Vector3.zero;
        transform.localScale       = Vector3.one;
    }

    public void WearHat(KartItem i_KartData)
    {
        GameObject _Hat = i_KartData.m_GoldfishHat.Instantiate();
        // Only rotation and position are reset, so the hat keeps its own scale.
        _Hat.transform.SetParent(m_HeadBone);
        _Hat.transform.localEulerAngles = Vector3.zero;
        _Hat.transform.localPosition    = Vector3.zero;
    }

    public void SetDriftBlend(float i_Drift)
    {
        m_GoldfishAnim.SetFloat(m_DriftBlend, i_Drift);
    }

    public void SetAnim(GoldfishAnim i_Anim)
    {
        switch (i_Anim)
        {
            case GoldfishAnim.Start:
                m_GoldfishAnim.SetTrigger(m_StartTrigger);
                break;

            case GoldfishAnim.Finish:
                m_GoldfishAnim.SetTrigger(m_FinishTrigger);
                break;

            case GoldfishAnim.HitObstacle:
                m_GoldfishAnim.SetTrigger(m_HitObstacleTrigger);
                break;
                
            case GoldfishAnim.Scared:
                m_GoldfishAnim.SetTrigger(m_ScaredTrigger);
                break;

            case GoldfishAnim.WipeOutStart:
                // Wipe-out uses a bool, so the pose holds until WipeOutEnd clears it, unlike the
                // one-shot triggers.
                m_GoldfishAnim.SetBool(m_WipeOutBool, true);
                break;

            case GoldfishAnim.WipeOutEnd:
                m_GoldfishAnim.SetBool(m_WipeOutBool, false);
                break;

            case GoldfishAnim.HurtLeft:
                m_GoldfishAnim.SetTrigger(m_HurtLeftTrigger);
                break;

            case GoldfishAnim.HurtRight:
                m_GoldfishAnim.SetTrigger(m_HurtRightTrigger);
                break;

            case GoldfishAnim.PerilLeft_Magnet:
                // Each peril case fires the trigger for its side and sets the shared float to that
                // variant's value.
                m_GoldfishAnim.SetTrigger(m_PerilLeft);
                m_GoldfishAnim.SetFloat(m_PerilFloat, m_PerilMagnet);
                break;

            case GoldfishAnim.PerilLeft_Bubble:
                m_GoldfishAnim.SetTrigger(m_PerilLeft);
                m_GoldfishAnim.SetFloat(m_PerilFloat, m_PerilBubble);
                break;
                
            case GoldfishAnim.PerilLeft_Police:
                m_GoldfishAnim.SetTrigger(m_PerilLeft);
                m_GoldfishAnim.SetFloat(m_PerilFloat, m_PerilPolice);
                break;

            case GoldfishAnim.PerilRight_Magnet:
                m_GoldfishAnim.SetTrigger(m_PerilRight);
                m_GoldfishAnim.SetFloat(m_PerilFloat, m_PerilMagnet);
                break;
                
            case GoldfishAnim.PerilRight_Bubble:
                m_GoldfishAnim.SetTrigger(m_PerilRight);
                m_GoldfishAnim.SetFloat(m_PerilFloat, m_PerilBubble);
                break;
                
            case GoldfishAnim.PerilRight_Police:
                m_GoldfishAnim.SetTrigger(m_PerilRight);
                m_GoldfishAnim.SetFloat(m_PerilFloat, m_PerilPolice);
                break;
                
            case GoldfishAnim.ShopSelected:
                m_GoldfishAnim.SetTrigger(m_ShopSelectedTrigger);
                break;

            case GoldfishAnim.TutoOut:
                m_GoldfishAnim.SetTrigger(m_TutoOutTrigger);
                break;

            default:
                // Values with no case leave the animator unchanged.
                break;
        }
    }
}
