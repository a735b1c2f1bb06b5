using UnityEngine;

/// <summary>
/// The game's sounds. Music plays on MusicChannel; other sounds play on this object's own AudioSource;
/// special sounds play on their own sources.
/// </summary>
public class EN_SoundManager : MonoBehaviour
{
	public AudioSource MusicChannel;
	public AudioSource Sponge;
	public AudioSource Switch_Source;
	public AudioSource Door_OpenedSource;
	public AudioSource Door_ClosedSource;
	public AudioSource Star_1;
	public AudioSource Star_2;
	public AudioSource Star_3;

	public AudioClip MenuAmbientSound;
	public AudioClip World1AmbientSound;
	public AudioClip World2AmbientSound;
	public AudioClip World3AmbientSound;
	public AudioClip World4AmbientSound;
	public AudioClip World5AmbientSound;
	public AudioClip World6AmbientSound;
	public AudioClip World7AmbientSound;
	public AudioClip ButtonPress;
	public AudioClip ItemDrag;
	public AudioClip Item_Rotate;
	public AudioClip Item_Reset;
	public AudioClip StarLost;
	public AudioClip LevelComplete;

	public bool muted;

	/// <summary>
	/// Music always loops, and a clip already playing there goes on. Other sounds play once, or loop
	/// when asked, and a clip that already loops is not restarted.
	/// </summary>
	public void PlaySound(Sound_Type type, AudioClip clip, bool loop = false)
	{
		AudioSource source = type == Sound_Type.Type_Music ? MusicChannel : audio;
		if (type == Sound_Type.Type_Music)
			loop = true;

		if (!loop)
		{
			source.PlayOneShot(clip);
			return;
		}

		if (source.clip == clip && source.loop && source.isPlaying)
			return;

		source.clip = clip;
		source.loop = true;
		source.Play();
	}

	public void PlaySpecialSound(AudioSource source, bool loop = false)
	{
		source.loop = loop;
		source.Play();
	}

	public void Mute()
	{
		SetMuted(true);
	}

	public void Unmute()
	{
		SetMuted(false);
	}

	public void StopAllSounds()
	{
		foreach (AudioSource source in Sources())
			source.Stop();
	}

	void SetMuted(bool mute)
	{
		muted = mute;
		foreach (AudioSource source in Sources())
			source.mute = mute;
	}

	AudioSource[] Sources()
	{
		return new AudioSource[] { audio, MusicChannel, Sponge, Switch_Source, Door_OpenedSource, Door_ClosedSource, Star_1, Star_2, Star_3 };
	}
}
