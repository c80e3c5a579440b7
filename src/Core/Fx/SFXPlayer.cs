using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds and music. Clips are loaded by name from Resources/Sounds; the
/// default bank holds the sounds of the interface and of the scenes, one per event, and named
/// banks (Resources/SoundBanks/NAME, a list of "Event ClipName [Volume]" lines) are loaded on demand.
/// </summary>
public class SFXPlayer : MonoSingleton<SFXPlayer>
{
	private const string kSoundsPath = "Sounds/";
	private const string kBanksPath = "SoundBanks/";

	/// <summary>
	/// The source music plays on.
	/// </summary>
	public AudioSource m_musicPlayer;

	private GameObject m_soundPrefab;
	private SFXBank m_defaultBank = new SFXBank("Default");
	private Dictionary<string, SFXBankEntry> m_namedSounds = new Dictionary<string, SFXBankEntry>();
	private float m_effectsVolume = 1f;
	private Dictionary<string, SFXBank> m_banks = new Dictionary<string, SFXBank>();
	private List<AudioSource> m_playing = new List<AudioSource>();
	private List<ESFXCategory> m_soloCategories = null;
	private bool m_muted = false;

	/// <summary>
	/// An object with an AudioSource, cloned for each sound that plays on its own.
	/// </summary>
	public GameObject SoundPrefab
	{
		get { return m_soundPrefab; }
	}

	/// <summary>
	/// Volume of every sound but the music, 0 to 1.
	/// </summary>
	public float EffectsVolume
	{
		get { return m_effectsVolume; }
		set { m_effectsVolume = value; }
	}

	/// <summary>
	/// Volume of the music, 0 to 1.
	/// </summary>
	public float MusicVolume
	{
		get { return m_musicPlayer.volume; }
		set { m_musicPlayer.volume = value; }
	}

	public override bool InitialiseMonoSingleton()
	{
		m_soundPrefab = new GameObject("SoundPrefab");
		m_soundPrefab.transform.parent = transform;
		m_soundPrefab.AddComponent<AudioSource>();

		if (m_musicPlayer == null)
		{
			m_musicPlayer = gameObject.AddComponent<AudioSource>();
		}

		// Every event has a sound in the default bank, its clip named after the event.
		foreach (ESFXEvent evt in System.Enum.GetValues(typeof(ESFXEvent)))
		{
			if (evt == ESFXEvent.None || evt == ESFXEvent.Invalid)
			{
				continue;
			}
			SFXBankEntry entry = new SFXBankEntry();
			entry.Event = evt;
			entry.Clip = LoadClip(evt.ToString());
			m_defaultBank.Entries.Add(entry);
		}
		return true;
	}

	#region Banks
	public SFXBankEntry GetSFX(ESFXEvent evt)
	{
		return m_defaultBank.GetSFX(evt);
	}

	/// <summary>
	/// The sound of the named clip.
	/// </summary>
	public SFXBankEntry GetSFX(string soundName)
	{
		SFXBankEntry entry;
		if (!m_namedSounds.TryGetValue(soundName, out entry))
		{
			entry = new SFXBankEntry();
			entry.Event = ESFXEvent.None;
			entry.Clip = LoadClip(soundName);
			m_namedSounds[soundName] = entry;
		}
		return entry;
	}

	/// <summary>
	/// The named bank's sound for the event, or null.
	/// </summary>
	public SFXBankEntry GetSFX(string bankName, ESFXEvent evt)
	{
		SFXBank bank = GetBank(bankName);
		return bank != null ? bank.GetSFX(evt) : null;
	}

	/// <summary>
	/// The first of the banks having a sound for the event, or null.
	/// </summary>
	public SFXBankEntry GetSFX(List<string> bankNames, ESFXEvent evt)
	{
		foreach (string bankName in bankNames)
		{
			SFXBankEntry entry = GetSFX(bankName, evt);
			if (entry != null)
			{
				return entry;
			}
		}
		return null;
	}

	public SFXBank GetBank(string bankName)
	{
		if (string.IsNullOrEmpty(bankName))
		{
			return null;
		}
		SFXBank bank;
		if (!m_banks.TryGetValue(bankName, out bank))
		{
			bank = LoadSoundBank(bankName);
		}
		return bank;
	}

	/// <summary>
	/// Loads a named bank once; a bank without a file is empty.
	/// </summary>
	public SFXBank LoadSoundBank(string bankName)
	{
		if (string.IsNullOrEmpty(bankName))
		{
			return null;
		}
		SFXBank bank;
		if (m_banks.TryGetValue(bankName, out bank))
		{
			return bank;
		}
		bank = new SFXBank(bankName);
		TextAsset text = Resources.Load(kBanksPath + bankName, typeof(TextAsset)) as TextAsset;
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			foreach (string rawLine in text.text.Split('\n'))
			{
				string[] parts = rawLine.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2 || !System.Enum.IsDefined(typeof(ESFXEvent), parts[0]))
				{
					continue;
				}
				SFXBankEntry entry = new SFXBankEntry();
				entry.Event = (ESFXEvent)System.Enum.Parse(typeof(ESFXEvent), parts[0]);
				entry.Clip = LoadClip(parts[1]);
				float volume;
				if (parts.Length > 2 && float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out volume))
				{
					entry.Volume = volume;
				}
				bank.Entries.Add(entry);
			}
		}
		m_banks[bankName] = bank;
		return bank;
	}
	#endregion

	#region Sounds
	public AudioSource PlaySFX(ESFXEvent evt)
	{
		SFXBankEntry entry = GetSFX(evt);
		return entry != null ? PlaySFX(entry, transform.position, false) : null;
	}

	public AudioSource PlaySFX(string clipName)
	{
		return PlaySFX(clipName, transform.position, false);
	}

	public AudioSource PlaySFX(string clipName, Vector3 position)
	{
		return PlaySFX(clipName, position, false);
	}

	public AudioSource PlaySFX(string clipName, Vector3 position, bool loop)
	{
		return Play(LoadClip(clipName), 1f, ESFXCategory.General, position, loop);
	}

	public AudioSource PlaySFX(AudioClip clip, ESFXCategory category)
	{
		return Play(clip, 1f, category, transform.position, false);
	}

	public AudioSource PlaySFX(SFXBankEntry entry, Vector3 position, bool loop)
	{
		if (entry == null)
		{
			return null;
		}
		return Play(entry.Clip, entry.Volume, entry.Category, position, loop);
	}

	/// <summary>
	/// Plays a sound on a new source attached to the object, so it follows it.
	/// </summary>
	public AudioSource PlaySFXAttached(SFXBankEntry entry, GameObject target, bool loop)
	{
		AudioSource source = PlaySFX(entry, target.transform.position, loop);
		if (source != null)
		{
			source.transform.parent = target.transform;
			source.transform.localPosition = Vector3.zero;
		}
		return source;
	}

	/// <summary>
	/// Stops every sound playing (not the music).
	/// </summary>
	public void StopSFX()
	{
		foreach (AudioSource source in m_playing)
		{
			if (source != null)
			{
				source.Stop();
				Destroy(source.gameObject);
			}
		}
		m_playing.Clear();
	}

	public void FadeOutAudioAndDestroy(AudioSource source, float time)
	{
		if (source != null)
		{
			StartCoroutine(FadeOut(source, time, true));
		}
	}

	/// <summary>
	/// Mutes (or unmutes) every channel; unmuting also ends a solo.
	/// </summary>
	public void MuteAll(bool mute)
	{
		m_muted = mute;
		m_soloCategories = null;
		m_musicPlayer.mute = mute;
	}

	/// <summary>
	/// Only the given channels are heard until MuteAll(false); the music is muted meanwhile.
	/// </summary>
	public void SoloChannels(List<ESFXCategory> categories)
	{
		m_soloCategories = categories;
		m_musicPlayer.mute = true;
		foreach (AudioSource source in m_playing)
		{
			if (source != null)
			{
				source.mute = true;
			}
		}
	}
	#endregion

	#region Music
	public void PlayMusic(string musicName, bool loop)
	{
		PlayMusic(musicName, loop, 0f);
	}

	/// <summary>
	/// Plays a piece of music in place of the current one (fading in over fadeTime seconds).
	/// </summary>
	public void PlayMusic(string musicName, bool loop, float fadeTime)
	{
		PlayMusicClip(musicName, LoadClip(musicName), 1f, loop, fadeTime);
	}

	/// <summary>
	/// Plays a short sting, then the given music.
	/// </summary>
	public void PlaySting(string stingName, string musicAfter, bool loop)
	{
		StartCoroutine(Sting(LoadClip(stingName), musicAfter, LoadClip(musicAfter), 1f, loop));
	}

	public void PlaySting(string stingName, SFXBankEntry musicAfter, bool loop)
	{
		StartCoroutine(Sting(LoadClip(stingName), musicAfter.Clip != null ? musicAfter.Clip.name : null, musicAfter.Clip, musicAfter.Volume, loop));
	}

	public void StopMusic()
	{
		StopAllCoroutines();
		m_musicPlayer.Stop();
	}

	/// <summary>
	/// Fades the music out over a second and stops it.
	/// </summary>
	public void StartFadeOut()
	{
		StartCoroutine(FadeOut(m_musicPlayer, 1f, false));
	}
	#endregion

	private AudioSource Play(AudioClip clip, float volume, ESFXCategory category, Vector3 position, bool loop)
	{
		GameObject go = (GameObject)Instantiate(m_soundPrefab);
		go.transform.position = position;
		AudioSource source = go.GetComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume * m_effectsVolume;
		source.loop = loop;
		source.mute = m_muted || (m_soloCategories != null && !m_soloCategories.Contains(category));
		source.Play();
		m_playing.RemoveAll(s => s == null);
		m_playing.Add(source);
		if (!loop)
		{
			// A one-shot goes when its clip ends (at once for a missing clip).
			Destroy(go, clip != null ? clip.length : 0f);
		}
		return source;
	}

	private void PlayMusicClip(string musicName, AudioClip clip, float volume, bool loop, float fadeTime)
	{
		m_musicPlayer.clip = clip;
		m_musicPlayer.loop = loop;
		m_musicPlayer.volume = fadeTime > 0f ? 0f : volume;
		m_musicPlayer.Play();
		if (fadeTime > 0f)
		{
			StartCoroutine(FadeIn(m_musicPlayer, volume, fadeTime));
		}
	}

	private IEnumerator Sting(AudioClip sting, string musicName, AudioClip music, float volume, bool loop)
	{
		PlayMusicClip(sting != null ? sting.name : null, sting, 1f, false, 0f);
		float length = sting != null ? sting.length : 0f;
		if (length > 0f)
		{
			yield return new WaitForSeconds(length);
		}
		PlayMusicClip(musicName, music, volume, loop, 0f);
	}

	private IEnumerator FadeIn(AudioSource source, float volume, float time)
	{
		float t = 0f;
		while (t < time && source != null)
		{
			t += Time.deltaTime;
			source.volume = Mathf.Lerp(0f, volume, t / time);
			yield return null;
		}
	}

	private IEnumerator FadeOut(AudioSource source, float time, bool destroy)
	{
		float start = source.volume;
		float t = 0f;
		while (t < time && source != null)
		{
			t += Time.deltaTime;
			source.volume = Mathf.Lerp(start, 0f, t / time);
			yield return null;
		}
		if (source != null)
		{
			source.Stop();
			if (destroy)
			{
				Destroy(source.gameObject);
			}
		}
	}

	private static AudioClip LoadClip(string clipName)
	{
		if (string.IsNullOrEmpty(clipName))
		{
			return null;
		}
		return Resources.Load(kSoundsPath + clipName, typeof(AudioClip)) as AudioClip;
	}
}
