/*
 * Plays background music, sound effects and voices from clip arrays indexed by enum value, while
 * SoundVolume holds the mute flags and volumes. Awake adds one looping BGM source and sixteen
 * sources each for effects and voices. Every Update copies the current mute flags and volumes onto
 * all of them, so changes to volume apply on the next frame. Start reads the saved PLAYERDATA.BGM
 * bool, default true, and mutes all three groups when it is false.
 */
using UnityEngine;

[System.Serializable]
public class SoundVolume{
    public bool VCMute = false;
    public bool SEMute = false;
    public bool BGMMute = false;
    public float BGM = 1.0f;
    public float Voice = 1.0f;
    public float SE = 1.0f;
    public void Init()
    {
        BGM = 1.0f;
        Voice = 1.0f;
        SE = 1.0f;
        VCMute = false;
        SEMute = false;
        BGMMute = false;
    }
}

public class SoundManager : MonoBehaviour {
    protected static SoundManager instance;
    AudioSource BGMsource;
    AudioSource[] SEsources = new AudioSource[16];
    AudioSource[] VoiceSources = new AudioSource[16];
    public SoundVolume volume = new SoundVolume();
    public  AudioClip[] BGM;    //番号を指定して鳴らす
    public  AudioClip[] SE;     //同上
    public  AudioClip[] Voice;  //同上

    SOUND_BGM playingId = SOUND_BGM.NONE;
    /// <summary>
    /// Set by MuteBGM and handled once in the next Update.
    /// </summary>
    bool muteChangeBGM = false;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (SoundManager)FindObjectOfType(typeof(SoundManager));

                if (instance == null)
                {
                    Debug.LogError("SoundManager Instance Error");
                }
            }

            return instance;
        }
    }

    void Awake ()
    {
        BGMsource = gameObject.AddComponent<AudioSource>();
        BGMsource.loop = true;
        for (int i = 0; i < SEsources.Length; ++i)
        {
            SEsources[i] = gameObject.AddComponent<AudioSource>();
        }
        for (int i = 0; i < VoiceSources.Length; ++i)
        {
            VoiceSources[i] = gameObject.AddComponent<AudioSource>();
        }
	}

    void Start()
    {
        bool mute = PlayerPrefControl.GetBool(PLAYERDATA.BGM, true);
        volume.BGMMute = !mute;
        volume.SEMute = !mute;
        volume.VCMute = !mute;
    }

    void Update()
    {
        BGMsource.mute = volume.BGMMute;
        if (muteChangeBGM)
        {
            // Unmuting restarts the last requested track with priority, so it plays even though
            // its clip is already assigned.
            if (volume.BGMMute)
            {
                BGMsource.Stop();
            }else
            {
                PlayBGM(playingId, true);
            }
            muteChangeBGM = false;
        }
        foreach (AudioSource source in SEsources)
        {
            source.mute = volume.SEMute;
        }
        foreach (AudioSource source in VoiceSources)
        {
            source.mute = volume.VCMute;
        }
        BGMsource.volume = volume.BGM;
        foreach (AudioSource source in SEsources)
        {
            source.volume = volume.SE;
        }
        foreach (AudioSource source in VoiceSources)
        {
            source.volume = volume.Voice;
        }
    }

    public void PlayBGM(SOUND_BGM bgm_no , bool priority = false)
    {
        int    no = (int)bgm_no;
        // Ids outside the clip array do nothing; NONE stops the music only when its value falls in
        // this out-of-range branch.
        if (0 > no || BGM.Length <= no)
        {
	        if(bgm_no == SOUND_BGM.NONE){
				StopBGM();
			}
			return;
        }

        // Without priority, a request for the clip already assigned leaves the current playback
        // untouched.
        if(!priority && BGMsource.clip == BGM[no]){
			return;
		}
        
        playingId = bgm_no;
		BGMsource.Stop();
        BGMsource.clip = BGM[no];
        // While muted, the track is assigned and remembered but not started, so a later unmute
        // starts it.
        if (volume.BGMMute)
        {
	        return;
        }
        BGMsource.Play();
    }

    public void MuteBGM(bool mute)
    {
        volume.BGMMute = mute;
        muteChangeBGM = true;
    }

	public void StopBGM(){
		BGMsource.Stop ();
		BGMsource.clip = null;
		// Clears the remembered track id that Update replays on unmute.
		playingId = SOUND_BGM.NONE;
	}

    public bool CheckSameBGM(SOUND_BGM bgm_no)
    {
        bool ret = false;
        int no = (int)bgm_no;
        if (0 > no || BGM.Length <= no)
        {
	        
        }else{
	        // Compares with the assigned clip, whether or not it is playing.
	        if (BGMsource.clip == BGM[no])
	        {
	        	ret = true;
	        }
	        else
	        {
	        	
	        }
        }
        return ret;
    }

    public void PlaySE(SOUND_SE se_no)
    {
        int no = (int)se_no;
        if (0 > no || SE.Length <= no)
        {
	        if(se_no == SOUND_SE.NONE){
		        StopSE();
	        }
	        return;
        }

		// Uses the first idle source, and if all sixteen are busy the effect is dropped. When
		// muted, the clip is assigned but not played.
		foreach (AudioSource source in SEsources) {
			if (!source.isPlaying) {
				source.clip = SE [no];
				if (volume.SEMute) {
					return;
				}
				source.Play ();
				break;

			}
		}
    }

    public void MuteSE(bool mute)
    {
        volume.SEMute = mute;
    }
	public void StopSE(){
		foreach (AudioSource source in SEsources) {
			source.Stop ();
			source.clip = null;
		}
	}

    public void PlayVoice(SOUND_VOICE vc_no)
    {
        int no = (int)vc_no;
        if (0 > no || Voice.Length <= no)
        {
	        if(vc_no == SOUND_VOICE.NONE){
		        StopVoice();
	        }
			return;
        }

		// Follows the same free-source rule as PlaySE, using the voice sources and the voice mute
		// flag.
		foreach (AudioSource source in VoiceSources) {
			if (!source.isPlaying) {
				source.clip = Voice[no];
				if (volume.VCMute) {
					return;
				}
				source.Play ();
				break;
			}
		}
    }

    public void MuteVoice(bool mute)
    {
        volume.VCMute = mute;
    }
	public void StopVoice(){
		foreach (AudioSource source in VoiceSources) {
			source.Stop ();
			source.clip = null;
		}
	}
}
