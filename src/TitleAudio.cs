using UnityEngine;

public class TitleAudio : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
		AudioSource audioSource = GetComponent<AudioSource>();
		
		//get the title music volume
		if(PlayerPrefs.HasKey("MusicVolume"))
		{
			// The volume is set through the audio property, while playback uses the fetched
			// AudioSource.
			audio.volume = PlayerPrefs.GetFloat("MusicVolume");
		}
		else
		{
			audio.volume = 1.0f;
		}
		
		// Start playing title music
		audioSource.Play();
	}
}
