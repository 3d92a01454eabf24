// Stand-in for the Unity engine: a sound, known by its name and length.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Channels;
		int m_Frequency;

		AudioClip()
		{
		}

		public int samples
		{
			get { return m_Samples; }
		}

		public int channels
		{
			get { return m_Channels; }
		}

		public int frequency
		{
			get { return m_Frequency; }
		}

		public float length
		{
			get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
		}

		/// <summary>
		/// The stream flag is ignored and no sample data is kept; only the counts are stored.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}
	}
}
