using UnityEngine;

/// <summary>
/// Plays music and sound effects through two AudioSources on the Manager object, at the volumes
/// saved in the profile. SoundControl is the sound player of the current scene, which registers
/// itself.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private AudioSource bgmSource;
	private AudioSource sfxSource;
	private float bgmVolume = 1f;
	private float sfxVolume = 1f;
	
	public SoundControl SoundControl { get; set; }
	
	void Awake()
	{
		bgmSource = gameObject.AddComponent<AudioSource>();
		sfxSource = gameObject.AddComponent<AudioSource>();
	}
	
	public void ReloadSoundVolume()
	{
		bgmVolume = Manager.UserProfileManager.BackgroundMusicVolume;
		sfxVolume = Manager.UserProfileManager.SoundEffectVolume;
		bgmSource.volume = bgmVolume;
		sfxSource.volume = sfxVolume;
	}
	
	public void PlayBackgroundMusic(AudioClip clip)
	{
		Play(bgmSource, clip, true, bgmVolume);
	}
	
	public void PlayBackgroundMusic(AudioClip clip, float volume)
	{
		Play(bgmSource, clip, true, volume);
	}
	
	public void PlayBackgroundMusic(AudioClip clip, bool loop)
	{
		Play(bgmSource, clip, loop, bgmVolume);
	}
	
	public void StopBackgroundMusic()
	{
		bgmSource.Stop();
	}
	
	public void Play(AudioClip clip, bool loop)
	{
		Play(clip, loop, Vector3.zero, sfxVolume);
	}
	
	/// <summary>
	/// A one-shot effect overlaps the others; a looping one replaces whatever loops on the effect
	/// source. Effects are not placed in space, so the position is unused.
	/// </summary>
	public void Play(AudioClip clip, bool loop, Vector3 position, float volume)
	{
		if(loop)
		{
			Play(sfxSource, clip, true, volume);
		}
		else
		{
			sfxSource.volume = volume;
			sfxSource.PlayOneShot(clip);
		}
	}
	
	// Missing art loads as null: the source stops and nothing plays.
	private void Play(AudioSource source, AudioClip clip, bool loop, float volume)
	{
		source.Stop();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		if(clip != null)
			source.Play();
	}
}
