/*
 * Plays named sound effects as one-shots through a single AudioSource, looking clips up by name in
 * an inspector list; the static instance is set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	
	public static AudioManager instance;
	public List<CustomAudioClip> clips;
	
	[HideInInspector]
	public AudioSource source;
	public float maxVolume = 1;
	public float minVolume = 0.2f;

	void Awake(){
		instance = this;
		source = GetComponent<AudioSource> ();
	}

	public AudioClip GetClipByName(string name){
		// The first entry whose name matches exactly wins; an unknown name makes Find return null,
		// so reading clip throws.
		return clips.Find (obj => obj.name.Equals (name)).clip;
	}

	public void PlayClip(string name){
		// Volume is 0 while the settings effects button is disabled, otherwise 1.
		float maxVol = 1;
		if(!Settings.instance.effectsButton.enabled){
			maxVol = 0;
		}
		source.PlayOneShot (GetClipByName (name), maxVol);
	}
}

[System.Serializable]
public class CustomAudioClip{
	public string name;
	public AudioClip clip;
}
