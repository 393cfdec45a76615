/*
 * Builds a SoundManager in an empty scene with a three-box music map and named blank clips. It
 * then raises GameSound's static requests: a forge sound flag, a new music box and a changed music
 * volume. Over later frames it checks which clips play, at what volume and pan, and that the flags
 * are cleared.
 */
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

// SoundManager: the flag-to-play cycle of GameSound's sounds, and the music boxes.
[Collection("game statics")]
public class SoundTests
{
    static SoundManager NewSoundManager()
    {
        Player.SetScene(99, () => { });
        Player.LoadScene(99);
        // GameSound's static state is reset because it outlives each test. Volumes of 50 halve
        // every sound.
        Time.timeScale = 1;
        GameSound.nextMusicBoxId = 0;
        GameSound.musicBoxChanged = false;
        GameStatus.hasLoadSound = false;
        GameSound.volume_forge = 50;
        GameSound.volume_music = 50;
        // Box 1 plays track 2 at 0.8, and box 2 plays track 5 at 1, panned hard left. Box 3
        // restarts, linked to box 1, with a fade time of 0.
        MapDataLib.musicBox = new MapDataMusic("<musicManager><musicBox>标题,2,0.8,0,f,0,0.5</musicBox><musicBox>结局,5,1,-1,f,0,0.5</musicBox><musicBox>重来,9,1,0,t,1,0</musicBox></musicManager>");
        var manager = new GameObject("soundManager").AddComponent<SoundManager>();
        // The clips the scene sets in the Inspector: blank, named "forge_1", "music_1", ...
        foreach (string field in new[] { "forgeClip", "systemClip", "storyClip", "musicClip" })
        {
            // The clip arrays are private, so reflection fills each slot with a one-second clip
            // (44100 samples at 44100 Hz). Each clip is named by its kind and 1-based index so the
            // tests can tell which one played.
            var clips = (AudioClip[])typeof(SoundManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
            for (int i = 0; i < clips.Length; i++) clips[i] = AudioClip.Create(field.Replace("Clip", "_") + (i + 1), 44100, 1, 44100, false);
        }
        Player.RunFrame();
        return manager;
    }

    /// <summary>
    /// Track numbers are 1-based, while the musicSource objects are 0-based.
    /// </summary>
    static AudioSource Track(int j) { return Player.Objects.First(g => g.name == "musicSource[" + (j - 1) + "]").GetComponent<AudioSource>(); }

    [Fact]
    public void AFlaggedForgeSoundIsPlayedOnceThroughASoundClipUnitAndTheFlagCleared()
    {
        NewSoundManager();
        Assert.True(GameStatus.hasLoadSound);
        GameSound.PlayForgeSound(3);
        Player.RunFrame();
        // Forge sound 3 uses flag index 2, and one frame after the request that flag is already
        // cleared.
        Assert.False(GameSound.isSoundStart_forge[2]);
        Player.RunFrame();
        var sounds = Player.Objects.Where(g => g.name == "soundClipPrefab(Clone)").ToList();
        Assert.Single(sounds);
        Assert.Equal("forge_3", sounds[0].GetComponent<AudioSource>().clip.name);
        Assert.Equal(0.5f, sounds[0].GetComponent<AudioSource>().volume);
        Assert.True(sounds[0].GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ANewMusicBoxFadesInItsTracksAndFollowsTheMusicVolumeSetting()
    {
        NewSoundManager();
        GameSound.NewMusicPage(1);
        Player.RunFrame();
        Assert.Equal(1, GameSound.currentMusicBoxId);
        Assert.True(Track(2).volume > 0 && Track(2).volume < 0.4f);
        for (int i = 1; i <= 40; i++) Player.RunFrame();
        // Once the fade ends, the volume is 0.8 × 50/100 = 0.4.
        Assert.Equal(0.4f, Track(2).volume, 3);
        Assert.Equal("music_2", Track(2).clip.name);

        GameSound.NewMusicPage(2);
        for (int i = 1; i <= 40; i++) Player.RunFrame();
        Assert.Equal(2, GameSound.currentMusicBoxId);
        Assert.Equal(0f, Track(2).volume, 3);
        // Box 1's track 2 has faded to 0, while track 5 reaches 1 × 0.5.
        Assert.Equal(0.5f, Track(5).volume, 3);
        Assert.Equal(-1f, Track(5).panStereo);

        GameSound.volume_music = 100;
        SoundManager.isSoundSettingChangedFromTitle = true;
        Player.RunFrame();
        Assert.False(SoundManager.isSoundSettingChangedFromTitle);
        // Setting the flag after raising volume_music rescales the playing track on the next
        // frame: 1 × 100/100 = 1.
        Assert.Equal(1f, Track(5).volume, 3);
    }

    [Fact]
    public void ARestartBoxTakesTheTracksOfItsLinkedBox()
    {
        NewSoundManager();
        GameSound.NewMusicPage(3);
        Player.RunFrame();
        Assert.Equal(3, GameSound.currentMusicBoxId);
        // Box 3 plays box 1's track 2 at the full 0.4 after one frame, and its own track 9 stays
        // at 0.
        Assert.Equal(0.4f, Track(2).volume, 3);
        Assert.Equal(0f, Track(9).volume, 3);
        Assert.True(Track(2).isPlaying);
    }
}
