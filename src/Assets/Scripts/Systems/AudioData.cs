using System.Collections.Generic;
using UnityEngine;

//a sound as the designers set it up: the AudioEngine plays one of the sources with these settings
[CreateAssetMenu(menuName = "AudioData")]
public class AudioData : ScriptableObject
{
	public List<AudioClip> sources = new List<AudioClip>();
	public float volume = 1f;
	public float pitch = 1f;
	public bool loop = false;
}
