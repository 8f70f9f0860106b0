/*
 * Loads every clip in Sounds once on Awake, keyed by its full path with ".mp3", and plays them by
 * that key as one-shot sounds at a fixed point. A mute flag saved in PlayerPrefs silences all
 * playback, and each change is pushed to registered SoundManagerDelegate observers. SongParser
 * reaches the music clips through LoadedSoundData and the board methods, which build the same
 * "Audio/Music/<name>.mp3" key.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : Singleton<SoundManager>
{

    /// <summary>
    /// PlayerPrefs key that holds 1 when muted and 0 otherwise.
    /// </summary>
    private static string SOUND_KEY = "SOUND_KEY";

    private bool _SoundMuted = false;

    /// <summary>
    /// Each entry is both the dictionary key and, without ".mp3", the Resources path. An entry
    /// listed twice would make Dictionary.Add throw in LoadSoundData.
    /// </summary>
    public string[] Sounds =
    {
        "Audio/Music/#A-1.mp3",
        "Audio/Music/#A-2.mp3",
        "Audio/Music/#A-3.mp3" ,
        "Audio/Music/#a.mp3",
        "Audio/Music/#a1.mp3",
        "Audio/Music/#a2.mp3",
        "Audio/Music/#a3.mp3",
        "Audio/Music/#a4.mp3",
        "Audio/Music/#C-1.mp3",
        "Audio/Music/#C-2.mp3",
        "Audio/Music/#c.mp3",
        "Audio/Music/#c1.mp3",
        "Audio/Music/#c2.mp3",
        "Audio/Music/#c3.mp3",
        "Audio/Music/#c4.mp3",
        "Audio/Music/#D-1.mp3",
        "Audio/Music/#D-2.mp3",
        "Audio/Music/#d.mp3",
        "Audio/Music/#d1.mp3",
        "Audio/Music/#d2.mp3",
        "Audio/Music/#d3.mp3",
        "Audio/Music/#d4.mp3",
        "Audio/Music/#F-1.mp3",
        "Audio/Music/#F-2.mp3",
        "Audio/Music/#f.mp3",
        "Audio/Music/#f1.mp3",
        "Audio/Music/#f2.mp3",
        "Audio/Music/#f3.mp3",
        "Audio/Music/#f4.mp3",
        "Audio/Music/#G-1.mp3",
        "Audio/Music/#G-2.mp3",
        "Audio/Music/#g.mp3",
        "Audio/Music/#g1.mp3",
        "Audio/Music/#g2.mp3",
        "Audio/Music/#g3.mp3",
        "Audio/Music/#g4.mp3",
        "Audio/Music/A-1.mp3",
        "Audio/Music/A-2.mp3",
        "Audio/Music/A-3.mp3",
        "Audio/Music/a.mp3",
        "Audio/Music/a1.mp3",
        "Audio/Music/a2.mp3",
        "Audio/Music/a3.mp3",
        "Audio/Music/a4.mp3",
        "Audio/Music/B-1.mp3",
        "Audio/Music/B-2.mp3",
        "Audio/Music/B-3.mp3",
        "Audio/Music/b.mp3",
        "Audio/Music/b1.mp3",
        "Audio/Music/b2.mp3",
        "Audio/Music/b3.mp3",
        "Audio/Music/b4.mp3",
        "Audio/Music/C-1.mp3",
        "Audio/Music/C-2.mp3",
        "Audio/Music/c.mp3",
        "Audio/Music/c1.mp3",
        "Audio/Music/c2.mp3",
        "Audio/Music/c3.mp3",
        "Audio/Music/c4.mp3",
        "Audio/Music/c5.mp3",
        "Audio/Music/D-1.mp3",
        "Audio/Music/D-2.mp3",
        "Audio/Music/d.mp3",
        "Audio/Music/d1.mp3",
        "Audio/Music/d2.mp3",
        "Audio/Music/d3.mp3",
        "Audio/Music/d4.mp3",
        "Audio/Music/E-1.mp3",
        "Audio/Music/E-2.mp3",
        "Audio/Music/e.mp3",
        "Audio/Music/e1.mp3",
        "Audio/Music/e2.mp3",
        "Audio/Music/e3.mp3",
        "Audio/Music/e4.mp3",
        "Audio/Music/empty.mp3",
        "Audio/Music/F-1.mp3",
        "Audio/Music/F-2.mp3",
        "Audio/Music/f.mp3",
        "Audio/Music/f1.mp3",
        "Audio/Music/f2.mp3",
        "Audio/Music/f3.mp3",
        "Audio/Music/f4.mp3",
        "Audio/Music/G-1.mp3",
        "Audio/Music/G-2.mp3",
        "Audio/Music/g.mp3",
        "Audio/Music/g1.mp3",
        "Audio/Music/g2.mp3",
        "Audio/Music/g3.mp3",
        "Audio/Music/g4.mp3",
        "Audio/Music/mute.mp3",
        "Audio/Sounds/Diamond.mp3",
        "Audio/Sounds/FailPage.mp3",
        "Audio/Sounds/Favorites.mp3",
        "Audio/Sounds/Life.mp3",
        "Audio/Sounds/long.mp3",
        "Audio/Sounds/Money.mp3",
        "Audio/Sounds/Movie_cycle.mp3",
        "Audio/Sounds/Movie.mp3",
        "Audio/Sounds/Musiclist.mp3",
        "Audio/Sounds/NewBest.mp3",
        "Audio/Sounds/Pass1.mp3",
        "Audio/Sounds/Pass1_short.mp3",
        "Audio/Sounds/PassPageOne.mp3",
        "Audio/Sounds/short.mp3",
        "Audio/Sounds/PassOneCrown.mp3",
        "Audio/Sounds/UpgradePage.mp3",
		"Audio/Sounds/card_click.mp3",
    };

    /// <summary>
    /// PlayRandomPianoSound plays these in order, one per call, and wraps back to the start. Each
    /// entry is found only if it is also listed in Sounds.
    /// </summary>
    public string[] ButtonSounds =
    {
        "Audio/Music/c.mp3",
        "Audio/Music/c.mp3" ,
        "Audio/Music/g.mp3",
        "Audio/Music/g.mp3",
        "Audio/Music/a.mp3",
        "Audio/Music/a.mp3",
        "Audio/Music/g.mp3",
        "Audio/Music/f.mp3",
        "Audio/Music/f.mp3",
        "Audio/Music/e.mp3",
        "Audio/Music/e.mp3",
        "Audio/Music/d.mp3",
        "Audio/Music/d.mp3",
        "Audio/Music/c.mp3",
    };

    /// <summary>
    /// Observers told of mute changes. Entries are unique and non-null when added.
    /// </summary>
    private List<SoundManagerDelegate> Delegates = new List<SoundManagerDelegate>();

    /// <summary>
    /// Holds only clips that loaded; code that finds no key logs a warning or treats the sound as
    /// not playable.
    /// </summary>
    public Dictionary<string, AudioClip> LoadedSoundData = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Position passed to AudioSource.PlayClipAtPoint for every sound.
    /// </summary>
    private Vector3 TargetPosition = new Vector3(0, 0, -10);

    /// <summary>
    /// Ignores null and repeated observers. A newly added observer gets OnSoundChanged at once, so
    /// it can match the current mute state without waiting for a change.
    /// </summary>
    public void AddDelegate(SoundManagerDelegate obs)
    {
        if (!Delegates.Contains(obs) && obs != null)
        {
            Delegates.Add(obs);
            obs.OnSoundChanged();
        }
    }

    public void RemoveDelegate(SoundManagerDelegate obs)
    {
        if (Delegates.Contains(obs) && obs != null)
        {
            Delegates.Remove(obs);
        }
    }

    /// <summary>
    /// Notifies observers in list order. A handler must not add or remove delegates during this
    /// loop, because changing a List during foreach throws InvalidOperationException.
    /// </summary>
    public void BoardcastDelegates()
    {
        foreach (var del in Delegates)
        {
            if (del != null)
            {
                del.OnSoundChanged();
            }
        }
    }

    /// <summary>
    /// Index of the next ButtonSounds entry to play.
    /// </summary>
    private int CurrentRandomPianoSoundIndex = 0;
    public bool SoundMuted
    {
        get
        {
            return _SoundMuted;
        }
    }


    /// <summary>
    /// The flag is set before broadcasting so observers read the new SoundMuted, and only then
    /// saved.
    /// </summary>
    public void Mute()
    {
        _SoundMuted = true;
        BoardcastDelegates();
        SaveState();
    }

    public void Unmute()
    {
        _SoundMuted = false;
        BoardcastDelegates();
        SaveState();
    }

    public void SwitchState()
    {
        if (_SoundMuted)
        {
            Unmute();
        }
        else
        {
            Mute();
        }
    }

    /// <summary>
    /// A missing key reads as 0, so sound starts on; any stored value other than 0 means muted.
    /// </summary>
    private void LoadSavedState()
    {
        if (PlayerPrefs.GetInt(SOUND_KEY, 0) == 0)
        {
            _SoundMuted = false;
        }
        else
        {
            _SoundMuted = true;
        }
    }

    private void SaveState()
    {
        PlayerPrefs.SetInt(SOUND_KEY, _SoundMuted ? 1 : 0);
    }

    /// <summary>
    /// Mute state is read and clips are loaded here. LoadedSoundData stays empty until this runs,
    /// so a SongParser validation before then finds no sounds.
    /// </summary>
    void Awake()
    {
        gameObject.name = "Sound Manager";
        LoadSavedState();        
        LoadSoundData();
    }

    public void Init()
    {
        
    }
    /// <summary>
    /// Despite the name, this steps through ButtonSounds in order. While muted it returns before
    /// advancing, so the order picks up where it stopped once sound is back on.
    /// </summary>
    public void PlayRandomPianoSound()
    {
        if (_SoundMuted) return;
        PlaySoundName(ButtonSounds[CurrentRandomPianoSoundIndex], Constant.OTHER_SOUND_VOLUME);
        CurrentRandomPianoSoundIndex++;
        if (CurrentRandomPianoSoundIndex >= ButtonSounds.Length)
        {
            CurrentRandomPianoSoundIndex = 0;
        }
    }

    /// <summary>
    /// Plays every music clip at volume 0, so nothing is heard. While muted, PlaySoundName returns
    /// early and nothing happens at all.
    /// </summary>
    public void PreloadMusicSounds()
    {
        foreach (var sound in Sounds)
        {
            if (sound.Contains("Audio/Music/"))
            {
                PlaySoundName(sound, 0);
            }
        }
    }

    public void PlayMainBoard(string key)
    {
        PlaySoundName("Audio/Music/" + key + ".mp3", Constant.MAIN_BOARD_VOLUME);
    }

    public void PlaySubBoard(string key)
    {
        PlaySoundName("Audio/Music/" + key + ".mp3", Constant.SUB_BOARD_VOLUME);
    }

    /// <summary>
    /// Resources.Load takes the path without its extension. Clips that fail to load are logged and
    /// left out of LoadedSoundData. LoadAudioData asks Unity to load each clip's sample data now
    /// rather than on first play.
    /// </summary>
    private void LoadSoundData()
    {        
        foreach (var sound in Sounds)
        {
            var loaded = Resources.Load<AudioClip>(sound.Replace(".mp3", string.Empty));
            if (loaded != null)
            {
                LoadedSoundData.Add(sound, loaded);
                loaded.LoadAudioData();
            }
            else
            {
                Debug.LogWarning("Sound load failed: " + sound);
            }
        }
    }

    /// <summary>
    /// Mute is checked first, and an unknown key only logs a warning. PlayClipAtPoint creates a
    /// temporary audio source that plays the clip once at TargetPosition with the given volume.
    /// </summary>
    public void PlaySoundName(string soundName, float volume)
    {        
        if (_SoundMuted) return;       
        if (LoadedSoundData.ContainsKey(soundName))
        {
            AudioSource.PlayClipAtPoint(LoadedSoundData[soundName], TargetPosition, volume);            
        }
        else
        {
            Debug.LogWarning("Sound not loaded: " + soundName);
        }
    }

    /// <summary>
    /// These PlaySoundName_Other_ helpers call PlaySoundName through Instance, each with
    /// Constant.OTHER_SOUND_VOLUME.
    /// </summary>
    public void PlaySoundName_Other_Favourites()
    {
        Instance.PlaySoundName("Audio/Sounds/Favorites.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_Pass1_short()
    {
        Instance.PlaySoundName("Audio/Sounds/Pass1_short.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_FailPage()
    {
        Instance.PlaySoundName("Audio/Sounds/FailPage.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_Life()
    {
        Instance.PlaySoundName("Audio/Sounds/Life.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_Diamond()
    {
        Instance.PlaySoundName("Audio/Sounds/Diamond.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_PassOneCrown()
    {
        Instance.PlaySoundName("Audio/Sounds/PassOneCrown.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_PassPageOne()
    {
        Instance.PlaySoundName("Audio/Sounds/PassPageOne.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    /// <summary>
    /// This one plays a clip from Audio/Music rather than Audio/Sounds.
    /// </summary>
    public void PlaySoundName_Other_FailTiles()
    {
        Instance.PlaySoundName("Audio/Music/#A-3.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_Pass1()
    {
        Instance.PlaySoundName("Audio/Sounds/Pass1.mp3", Constant.OTHER_SOUND_VOLUME);
    }

    public void PlaySoundName_Other_Money()
    {
        Instance.PlaySoundName("Audio/Sounds/Money.mp3", Constant.OTHER_SOUND_VOLUME);
    }
	
	public void PlaySoundName_Other_card_click()
    {
        Instance.PlaySoundName("Audio/Sounds/card_click.mp3", Constant.OTHER_SOUND_VOLUME);
    }
}
