/*
 * Scene-wide sound manager. Awake registers the instance and, in play mode, loads each clip and
 * indexes it by lower-cased name. Each Update clamps volume to 0–1, applies it to AudioListener (0
 * when muted), and takes every OTSound through its life by way of _boolMessage: wait until ready,
 * skip one frame, play or count down a delay, track playing time, then destroy the sound once it
 * stops without repeating or expires.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class OTSounds : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the most recently awakened instance wins.
	/// </summary>
	static OTSounds _instance;
	public	OTSoundClip[]			soundClips;
	public 	Dictionary<string,OTSoundClip> lookup = new Dictionary<string,OTSoundClip>();


	public float volume=1f;
	public bool mute;
	
	public List<OTSound> sounds = new List<OTSound>();
	public static OTSounds instance {get {return _instance;}}
	
	void Awake()
	{
		_instance = this;
		if (Application.isPlaying && soundClips!=null)
		{
			for ( int n=0;n<soundClips.Length;n++)
			{
				soundClips[n].Load();
				// When two clips share a lower-cased name, the first is kept.
				if (!lookup.ContainsKey(soundClips[n].name.ToLower()))
					lookup.Add(soundClips[n].name.ToLower(),soundClips[n]);
			}
		}
	}
	

	void Update()
	{
		// update volume/mute
		if (volume<0f) volume = 0f;
		if (volume>1f) volume = 1f;
		if (Application.isPlaying)
		{
			float v = mute ? 0f : volume;
			if (v!=AudioListener.volume)
				AudioListener.volume = v;
		}
		
		// update sounds
		int t = 0;
		// t is not advanced after a Destroy message, so the next pass reads whatever is then at
		// index t.
		while (t<sounds.Count)
		{
			OTSound s = sounds[t];
			// continue to next frame if not ready
			if (!s.ready)
			{
				t++;
			}
			
			// tick on index 0, only do this once
			else if (s.tick==0)
			{
				s.tick++;
			}
			else
			{
				// On the first active tick a sound with no delay plays at once; a delayed sound
				// waits in the branch below.
				if (s.tick==1 && !s._boolMessage(OTSound.MessageType.HasDelay))
					s._boolMessage(OTSound.MessageType.Play);
				s.tick++;
				
				// make sound wait if necessary
				if (s._boolMessage(OTSound.MessageType.HasDelay))
				{
					// The delay counts down by frame time, and the sound plays on the frame the
					// delay is used up.
					s._boolMessage(OTSound.MessageType.Wait,Time.deltaTime);
					if (!s._boolMessage(OTSound.MessageType.HasDelay))
						s._boolMessage(OTSound.MessageType.Play);
				}
			
				// is sound playing
				else
				{
					// update timer
					s._boolMessage(OTSound.MessageType.Playing,Time.deltaTime);
			
					// is it playing?
					if (!s.isPlaying)
					{
						// try to replay, if it cannot replay, time to die!
						if (!s._boolMessage(OTSound.MessageType.Repeat))
						{
							s._boolMessage(OTSound.MessageType.Destroy);
							continue;
						}
					}
			
					// yes, time to die!
					else if (s._boolMessage(OTSound.MessageType.Expired))
					{
						s._boolMessage(OTSound.MessageType.Destroy);
						continue;
					}
				}
				
				t++;
				
			}
			
		}

	}
	
}


[System.Serializable]
public class OTSoundClip {
	public string name;
	public AudioClip clip;
	public string url = string.Empty;
	
	/// <summary>
	/// A clip loaded from a URL is ready only once its streamed audio reports isReadyToPlay; a clip
	/// without a URL is always ready.
	/// </summary>
	public bool ready
	{
		get
		{
			if (url!=string.Empty)
				return clip.isReadyToPlay;
			return true;
		}
	}
	
	public void Load()
	{
		if (url!=string.Empty)
		{
			WWW w = new WWW(url);
			// Requests the clip as streaming 2D audio, replacing any assigned clip.
			clip = w.GetAudioClip(false,true);
		}
	}
}
