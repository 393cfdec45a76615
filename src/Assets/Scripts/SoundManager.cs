/*
 * Plays one-shot sound effects and looping music, driven by flags and requests that other code
 * sets on the static GameSound fields. Awake allocates the effect flag arrays and calls
 * GameSound.Init. Start gives each music track its clip and starts every track looping at zero
 * volume, then sets GameStatus.hasLoadSound. Each Update turns raised effect flags into prefab
 * instances, applies a pending music box change, and advances a linear volume fade between boxes.
 * A new music volume setting is applied during a fade or through isSoundSettingChangedFromTitle.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static bool isSoundSettingChangedFromTitle = false;//标题设置里改了音量

    [SerializeField] GameObject soundClipPrefab;//一次性音效，带SoundClipUnit和AudioSource，播完自毁
    [SerializeField] AudioSource[] musicSource = new AudioSource[GameSound.musicCount];//每条音轨一个，一直循环播放，音乐盒决定各轨音量和声像
    //音频在场景中由Inspector填入（名如"forge_1"）
    [SerializeField] AudioClip[] forgeClip = new AudioClip[GameSound.soundCount_forge];
    [SerializeField] AudioClip[] systemClip = new AudioClip[GameSound.soundCount_system];
    [SerializeField] AudioClip[] storyClip = new AudioClip[GameSound.soundCount_story];
    [SerializeField] AudioClip[] musicClip = new AudioClip[GameSound.musicCount];

    float[] trackVolume = new float[GameSound.musicCount];//各音轨当前音量（0~1，未乘音乐音量设置）
    float[] fromVolume = new float[GameSound.musicCount];//淡入淡出的起点
    float[] toVolume = new float[GameSound.musicCount];//淡入淡出的终点
    float fadeTime = 1;
    float fadeProgress = 1;//0~1，1表示没有在淡入淡出

    void Awake()
    {
        // The flag arrays get the same lengths as the clip arrays, because PlayFlaggedSounds
        // indexes both in parallel.
        GameSound.isSoundStart_forge = new bool[GameSound.soundCount_forge];
        GameSound.isSoundStart_system = new bool[GameSound.soundCount_system];
        GameSound.isSoundStart_story = new bool[GameSound.soundCount_story];
        GameSound.Init();
    }

    void Start()
    {
        for (int j = 1; j <= GameSound.musicCount; j++)
        {
            musicSource[j - 1].clip = musicClip[j - 1];
            musicSource[j - 1].loop = true;
            // Tracks start silent, so the first music box change fades them up from 0.
            musicSource[j - 1].volume = 0;
            musicSource[j - 1].Play();
        }
        GameStatus.hasLoadSound = true;
    }

    void Update()
    {
        PlayFlaggedSounds(GameSound.isSoundStart_forge, forgeClip, GameSound.volume_forge);
        PlayFlaggedSounds(GameSound.isSoundStart_system, systemClip, GameSound.volume_other);
        PlayFlaggedSounds(GameSound.isSoundStart_story, storyClip, GameSound.volume_other);
        if (GameSound.musicBoxChanged)
        {
            GameSound.musicBoxChanged = false;
            // Only the id stored in nextMusicBoxId when this check runs is applied.
            ChangeMusicBox(GameSound.nextMusicBoxId);
        }
        if (fadeProgress < 1)
        {
            // With fadeTime 2 at 60 fps, progress grows about 0.0083 per frame and reaches 1 after
            // 2 seconds. A fadeTime of 0 gives infinity here, which Min turns into 1, so the fade
            // ends at once.
            fadeProgress = Mathf.Min(1, fadeProgress + Time.deltaTime / fadeTime);
            UpdateMusicVolume();
        }
        if (isSoundSettingChangedFromTitle)
        {
            isSoundSettingChangedFromTitle = false;
            // Re-applies volumes at the current fade progress, so a changed music setting is heard
            // even when no fade is running.
            UpdateMusicVolume();
        }
    }

    //每个被标记的音效生成一个SoundClipUnit播放，并清除标记
    void PlayFlaggedSounds(bool[] isSoundStart, AudioClip[] clip, int volume)
    {
        for (int i = 1; i <= isSoundStart.Length; i++)
        {
            if (isSoundStart[i - 1])
            {
                isSoundStart[i - 1] = false;
                // Every flag spawns its own instance, so the same clip flagged again overlaps with
                // the one still playing.
                SoundClipUnit unit = Instantiate(soundClipPrefab, transform).GetComponent<SoundClipUnit>();
                AudioSource audioSource = unit.GetComponent<AudioSource>();
                audioSource.clip = clip[i - 1];
                // Volume settings run from 0 to 100: a setting of 80 gives 0.8.
                audioSource.volume = volume / 100f;
                Debug.Log("sound " + clip[i - 1].name);
            }
        }
    }

    //切换到音乐盒boxId：各音轨在fadeTime内淡到该盒的音量；isRestart的盒让音轨从头播放，并采用restartLinkId所连的盒的音轨设置
    void ChangeMusicBox(int boxId)
    {
        GameSound.currentMusicBoxId = boxId;
        // fadeTime comes from the requested box, before boxId may be swapped for its restart link.
        fadeTime = MapDataLib.musicBox.fadeTime[boxId];
        if (MapDataLib.musicBox.isRestart[boxId])
        {
            boxId = MapDataLib.musicBox.restartLinkId[boxId];
            for (int j = 1; j <= GameSound.musicCount; j++)
            {
                // Stop then Play rewinds every track together, so they restart from the beginning
                // at the same time.
                musicSource[j - 1].Stop();
                musicSource[j - 1].Play();
            }
        }
        for (int j = 1; j <= GameSound.musicCount; j++)
        {
            // The fade starts from the current level, so a switch in the middle of a fade goes on
            // without a jump.
            fromVolume[j - 1] = trackVolume[j - 1];
            toVolume[j - 1] = MapDataLib.musicBox.volume[boxId][j - 1];
            // Pan is set at once and is not faded.
            musicSource[j - 1].panStereo = MapDataLib.musicBox.pan[boxId][j - 1];
        }
        fadeProgress = 0;
        Debug.Log("music box " + GameSound.currentMusicBoxId);
    }

    void UpdateMusicVolume()
    {
        for (int j = 1; j <= GameSound.musicCount; j++)
        {
            // Linear blend: fading from 0.2 to 0.8 at progress 0.5 gives 0.5.
            trackVolume[j - 1] = fromVolume[j - 1] + (toVolume[j - 1] - fromVolume[j - 1]) * fadeProgress;
            // A music setting of 50 then halves this level, giving 0.25 as the output volume.
            musicSource[j - 1].volume = trackVolume[j - 1] * GameSound.volume_music / 100f;
        }
    }
}
