// Stand-in for Unity's AudioSource, AudioClip, AudioListener and UnityEngine.Audio's AudioMixerSnapshot: state only, a clip plays for its length, nothing is heard.
namespace UnityEngine
{
	/// <summary>Clip data: length in seconds and sample rate. A clip with no file is blank (length 0).</summary>
	public class AudioClip : Object
	{
		public float m_Length;
		public int m_Frequency = 44100;

		public float length => m_Length;
		public int samples => (int)(m_Length * m_Frequency);
	}

	/// <summary>Plays its clip for the clip's length (looping if loop), in unscaled time times pitch; disabling stops it.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;

		bool m_Playing;
		bool m_Paused;
		float m_Time;

		public bool isPlaying => m_Playing && !m_Paused && (loop || m_Time < clip.m_Length);

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public int timeSamples => clip != null ? (int)(m_Time * clip.m_Frequency) : 0;

		public void Play()
		{
			m_Playing = clip != null && enabled && gameObject.activeInHierarchy;
			m_Paused = false;
			m_Time = 0f;
		}

		public void Pause() { m_Paused = m_Playing; }

		public void Stop()
		{
			m_Playing = m_Paused = false;
			m_Time = 0f;
		}

		void Update()
		{
			if (!m_Playing || m_Paused)
				return;
			m_Time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			if (m_Time < clip.m_Length)
				return;
			if (!loop)
				m_Playing = false;
			else if (clip.m_Length > 0f)
				m_Time %= clip.m_Length;
		}

		void OnDisable() { Stop(); }
	}

	/// <summary>The ears of the scene; state only.</summary>
	public class AudioListener : Behaviour
	{
		/// <summary>Master volume.</summary>
		public static float volume = 1f;
	}
}

namespace UnityEngine.Audio
{
	/// <summary>A mixer state; TransitionTo makes it the current one.</summary>
	public class AudioMixerSnapshot : Object
	{
		internal static AudioMixerSnapshot s_Current;

		public void TransitionTo(float i_TimeToReach) { s_Current = this; }
	}
}
