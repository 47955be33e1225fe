/*
 * Holds the music and effects switches. Update applies the music mute flag to the level music
 * every frame, and each effect method plays its one-shot clip only while the effects flag is on.
 */
using UnityEngine;

public class GeneralAudioManager : MonoBehaviour {

    public AudioSource levelMusic;

    AudioSource myAS;

    public AudioClip clickSound;
    public AudioClip lostSound;
    public AudioClip newRecordSound;

    public bool generalFXSoundEnabler;

    private bool muteMusic;


    void Start()
    {
        muteMusic = false;
        levelMusic = transform.Find("LevelMusic").GetComponent<AudioSource>();
        myAS = GetComponent<AudioSource>();
        generalFXSoundEnabler = true;
    }

    void Update()
    {
        levelMusic.mute = muteMusic;
    }

    public void SwitchMusicMute()
    {
        muteMusic = !muteMusic;
    }

    public void SwitchFXMute()
    {
        generalFXSoundEnabler = !generalFXSoundEnabler;
    }

    public void Click()
    {
        if (generalFXSoundEnabler)
        {
            myAS.PlayOneShot(clickSound);
        }
    }

    public void LostSound()
    {
        // Losing mutes the music through the flag, which Update applies on the next frame; the
        // music stays muted until SwitchMusicMute flips the flag.
        muteMusic = true;
        if (generalFXSoundEnabler)
        {
            myAS.PlayOneShot(lostSound);
        }
        
    }

    public void newRecord()
    {
        if (generalFXSoundEnabler)
        {
            myAS.PlayOneShot(newRecordSound);
        }
    }

}
