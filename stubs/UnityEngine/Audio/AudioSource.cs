// Stand-in for the Unity engine: plays nothing; keeps its settings and counts as playing for the clip's length (pitch-scaled, in real time) after Play.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		[SerializeField]
		AudioClip m_Clip;
		[SerializeField]
		float m_Volume = 1f;
		[SerializeField]
		float m_Pitch = 1f;
		[SerializeField]
		bool m_Loop;
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Clip == null)
				{
					return false;
				}
				if (m_Loop)
				{
					return true;
				}
				float pitch = Mathf.Abs(m_Pitch);
				return pitch > 0f && Time.unscaledTime - m_StartTime < m_Clip.length / pitch;
			}
		}

		public void Play()
		{
			if (m_Clip == null)
			{
				return;
			}
			m_Playing = true;
			m_StartTime = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
