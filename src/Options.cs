/*
 * Keeps master and music volume in static fields shared by every instance, and pushes each change
 * to the SFXPlayer singleton. The first Options to wake registers itself and persists across scene
 * loads; any later copy removes itself. WriteSaveData and ReadSaveData save and restore the
 * volumes through PlayerPrefs. The save type goes into the keyed save dictionary, between a Push
 * and a Pop.
 */
using System;
using ExtensionMethods;
using UnityEngine;

public class Options : MonoBehaviour, ISavable
{
	public float MasterVolume
	{
		get
		{
			return Options.s_masterVolume;
		}
		set
		{
			Options.s_masterVolume = value;
			SFXPlayer instance = MonoSingleton<SFXPlayer>.Instance;
			instance.EffectsVolume = value;
		}
	}

	public float MusicVolume
	{
		get
		{
			return Options.s_musicVolume;
		}
		set
		{
			Options.s_musicVolume = value;
			SFXPlayer instance = MonoSingleton<SFXPlayer>.Instance;
			instance.MusicVolume = value;
		}
	}

	private void Awake()
	{
		if (Options.s_instance != null && Options.s_instance != this)
		{
			// DestroyImmediate(this) removes only this component; its GameObject stays in the
			// scene.
			UnityEngine.Object.DestroyImmediate(this);
			return;
		}
		Options.s_instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void OnDestroy()
	{
		if (Options.s_instance == this)
		{
			Options.s_instance = null;
		}
	}

	public static Options Instance
	{
		get
		{
			return Options.s_instance;
		}
	}

	public string Key
	{
		get
		{
			return "Options";
		}
	}

	public void WriteSaveData(string key, int index)
	{
		PlayerPrefs.SetFloat("MasterVolume", Options.s_masterVolume);
		PlayerPrefs.SetFloat("MusicVolume", Options.s_musicVolume);
		PlayerPrefs.Save();
		OBROFENSaveData.Dico.Push(key, index);
		OBROFENSaveData.Dico.SetValue("SaveType", (int)Options.s_saveType);
		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		// A missing PlayerPrefs entry means full volume, 1. Assigning through the properties also
		// updates SFXPlayer.
		this.MasterVolume = ((!PlayerPrefs.HasKey("MasterVolume")) ? 1f : PlayerPrefs.GetFloat("MasterVolume"));
		this.MusicVolume = ((!PlayerPrefs.HasKey("MusicVolume")) ? 1f : PlayerPrefs.GetFloat("MusicVolume"));
		if (SocialManager.Instance.IsSpectatorMode)
		{
			return;
		}
		OBROFENSaveData.Dico.Push(key, index);
		// The stored value, default 2, is replaced just below by the current login type: Facebook
		// stays Facebook, and anything else becomes Guest.
		Options.s_saveType = (RSLoginType)OBROFENSaveData.Dico.GetValue<int>("SaveType", 2);
		OBROFENSaveData.Dico.Pop();
		if (SocialManager.Instance.LoginType == RSLoginType.Facebook)
		{
			Options.s_saveType = RSLoginType.Facebook;
		}
		else
		{
			Options.s_saveType = RSLoginType.Guest;
		}
	}

	[HideInInspector]
	public static RSLoginType s_saveType;

	private static Options s_instance;

	private static float s_masterVolume = 1f;

	private static float s_musicVolume = 1f;
}
