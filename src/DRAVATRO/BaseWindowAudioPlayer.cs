/*
 * Plays chosen sounds when the BaseWindow on the same GameObject enters its intro or outro. It
 * does this by subscribing to the window's events in Awake, and a NONE id leaves that event
 * without a subscriber.
 */
using UnityEngine;

using DRAVATRO.Audio;
using DRAVATRO.Attribute;
using DRAVATRO.UI;

namespace DRAVATRO
{
	[RequireComponent(typeof(BaseWindow))]
	[AddComponentMenu("BaseWindow/AudioPlayer")]
	public sealed class BaseWindowAudioPlayer : MonoBehaviour
	{
	    [SortedEnum(true)]
	    public AudioID_Global m_AudioIn;
	    [SortedEnum(true)]
	    public AudioID_Global m_AudioOut;

	    private void Awake()
	    {
	        // RequireComponent makes sure a BaseWindow is present on the same GameObject.
	        BaseWindow window   = GetComponent<BaseWindow>();

	        if (m_AudioIn != AudioID_Global.NONE)
	        {
	            window.OnIntroEnter += OnIntroEnter;
	        }

	        if (m_AudioOut != AudioID_Global.NONE)
	        {
	            window.OnOutroEnter += OnOutroEnter;
	        }
	    }

	    private void OnIntroEnter()
	    {
	        // Plays through AudioManager.Instance.Play, not through the general handler that
	        // BaseWindow uses for popup sounds.
	        AudioManager.Instance.Play(m_AudioIn);
	    }

	    private void OnOutroEnter()
	    {
	        AudioManager.Instance.Play(m_AudioOut);
	    }
	}
}
