using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

//plays the game's AudioData: each sound gets an AudioInstance with its own AudioSource under the engine's object
public class AudioEngine : MonoBehaviour
{
	public AudioMixer m_masterMixer;

	static AudioEngine m_instance = null;

	List<AudioInstance> m_activeInstances = new List<AudioInstance>();

	//picks among a sound's sources without touching the gameplay random state
	System.Random m_random = new System.Random();

	public static AudioEngine Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public static AudioInstance Play(AudioData data)
	{
		if (m_instance == null || data == null || data.sources == null || data.sources.Count == 0)
		{
			return null;
		}

		return m_instance.PlayInternal(data);
	}

	AudioInstance PlayInternal(AudioData data)
	{
		AudioClip clip = data.sources[m_random.Next(data.sources.Count)];
		if (clip == null)
		{
			return null;
		}

		GameObject soundObject = new GameObject();
		soundObject.transform.SetParent(transform);

		AudioInstance instance = soundObject.AddComponent<AudioInstance>();
		instance.Play(data, clip);

		m_activeInstances.Add(instance);

		return instance;
	}

	public static void KillInstance(AudioInstance instance)
	{
		if (m_instance == null || instance == null)
		{
			return;
		}

		m_instance.m_activeInstances.Remove(instance);
		instance.Stop();
		Destroy(instance.gameObject);
	}

	//immediate stops every sound now; otherwise only the looping ones are stopped and the others play out
	public static void KillAllInstances(bool immediate)
	{
		if (m_instance == null)
		{
			return;
		}

		List<AudioInstance> instances = m_instance.m_activeInstances;
		for (int i = instances.Count - 1; i >= 0; i--)
		{
			AudioInstance instance = instances[i];
			if (instance == null)
			{
				instances.RemoveAt(i);
			}
			else if (immediate || instance.m_data.loop)
			{
				KillInstance(instance);
			}
		}
	}

	public static bool IsInstancePlaying(AudioInstance instance)
	{
		if (instance == null)
		{
			return false;
		}

		return instance.IsPlaying();
	}

	//drops the instances whose sound has ended
	public void FrameUpdate()
	{
		for (int i = m_activeInstances.Count - 1; i >= 0; i--)
		{
			AudioInstance instance = m_activeInstances[i];
			if (instance == null)
			{
				m_activeInstances.RemoveAt(i);
			}
			else if (!instance.IsPlaying())
			{
				KillInstance(instance);
			}
		}
	}

	//called once per game loop
	public void Think()
	{
	}
}
