/*
 * Plays music and sound effects through two sources, reached by the static instance that Awake
 * sets. Both requests go through Play, which picks the clip by name, sets looping and starts the
 * source. A name with no matching clip gives a null clip.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the background music and the sounds by clip name.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager instance;

	public AudioSource backgroundSource;
	public AudioSource soundSource;
	public AudioClip[] clips;

	void Awake()
	{
		instance = this;
	}

	public void PlayBackgroundClip(string clipName, bool loop)
	{
		Play(backgroundSource, clipName, loop);
	}

	public void PlaySound(string clipName)
	{
		Play(soundSource, clipName, false);
	}

	void Play(AudioSource source, string clipName, bool loop)
	{
		source.clip = clips.FirstOrDefault(c => c.name == clipName);
		source.loop = loop;
		source.Play();
	}
}
