using UnityEngine;

/// <summary>
/// Background music, the click sound and the global mute, which is kept in storage.
/// </summary>
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
    private const string KEY_MUTE = "MuteAllAudio";

    public AudioSource audioSourceBackground;
    public AudioSource audioSourceClick;
    public AudioListener audioListener;

    public bool muteAllAudio
    {
        get { return GameEngineStorage.Instance.plist.getBool(KEY_MUTE, false); }
        set
        {
            GameEngineStorage.Instance.plist.setBool(KEY_MUTE, value);
            GameEngineStorage.Instance.Save();
            AudioListener.volume = value ? 0f : 1f;
        }
    }

    void Awake()
    {
        // No music or click recordings ship with the scripts: blank placeholder clips stand in.
        audioSourceBackground = gameObject.AddComponent<AudioSource>();
        audioSourceBackground.clip = AudioClip.Create("BackgroundMusic", 44100, 1, 44100, false);
        audioSourceBackground.loop = true;

        audioSourceClick = gameObject.AddComponent<AudioSource>();
        audioSourceClick.clip = AudioClip.Create("Click", 4410, 1, 44100, false);

        AudioListener.volume = muteAllAudio ? 0f : 1f;
    }

    public void PlayBackgroundMusic()
    {
        if (muteAllAudio)
            return;
        audioSourceBackground.Play();
    }

    public void StopBackgroundMusic()
    {
        audioSourceBackground.Stop();
    }

    public void Click()
    {
        if (muteAllAudio)
            return;
        audioSourceClick.Play();
    }
}
