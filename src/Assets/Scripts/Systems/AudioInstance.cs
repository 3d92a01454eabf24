using UnityEngine;

//one sound being played by the AudioEngine; its object is named after the clip it plays
public class AudioInstance : MonoBehaviour
{
	public AudioData m_data { get; private set; }
	public AudioSource m_source { get; private set; }

	public void Play(AudioData data, AudioClip clip)
	{
		m_data = data;
		name = clip.name;

		m_source = gameObject.AddComponent<AudioSource>();
		m_source.clip = clip;
		m_source.volume = data.volume;
		m_source.pitch = data.pitch;
		m_source.loop = data.loop;
		m_source.Play();
	}

	public bool IsPlaying()
	{
		return m_source != null && m_source.isPlaying;
	}

	public void Stop()
	{
		if (m_source != null)
		{
			m_source.Stop();
		}
	}
}
