/*
 * Sound requests here do not play audio. Each Play method sets a start flag in a static bool
 * array, using the 1-based sound id minus one as the index. The mode-based methods draw a random
 * id from fixed pools in modeLists, which Init builds, so Init must run before them. Music changes
 * are tracked separately: the current and next music box ids, plus musicBoxChanged, which is
 * raised when the box differs or a refresh is forced.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSound{

    public static int soundCount_forge = 16;
    public static int soundCount_system = 17;
    public static int soundCount_story = 26;
    public static bool[] isSoundStart_forge;
    public static bool[] isSoundStart_system;
    public static bool[] isSoundStart_story;
    public static int musicCount = 14;

    public static void PlayForgeSound(int id){
        // Ids are 1-based, so id 1 sets index 0 and id must lie between 1 and the array length.
        isSoundStart_forge[id - 1] = true;
    }

    public static void PlaySystemSound(int id){
        isSoundStart_system[id - 1] = true;
    }

    public static void PlayStorySound(int id){
        isSoundStart_story[id - 1] = true;
    }

    public static void NewMusicPage(int musicBoxId){
        // The old "next" id becomes current before the new id is stored. From 0/0, NewMusicPage(2)
        // gives current 0, next 2 and raises the flag. Calling it again with 2 gives current 2,
        // next 2 and leaves the flag as it was.
        currentMusicBoxId = nextMusicBoxId;
        nextMusicBoxId = musicBoxId;
        if (nextMusicBoxId != currentMusicBoxId){
            musicBoxChanged = true;
        }
    }

    
    public static void UpdateMusicPage(){
        // Raises the change flag even when the music box id is unchanged.
        musicBoxChanged = true;
    }

    public static void Init (){

        // Clears the forge and story start flags, one index per 1-based sound id.
        for (int j1 = 1; j1 <= soundCount_forge; j1++){
            isSoundStart_forge[j1 - 1] = false;
        }
        for (int j1 = 1; j1 <= soundCount_story; j1++){
            isSoundStart_story[j1 - 1] = false;
        }

        // Each call makes fresh lists, so a repeated Init does not stack duplicate ids onto the
        // pools.
        for (int i = 1; i <= modeCount; i++){
            modeLists[i - 1] = new List<int>();
        }
        // Each mode is a fixed pool of sound ids that the ByMode methods pick from at random. For
        // example, mode 3 picks among 1, 3 and 5.
        modeLists[0].Add(1);modeLists[0].Add(2);modeLists[0].Add(3);modeLists[0].Add(5);
        modeLists[1].Add(2);modeLists[1].Add(4);modeLists[1].Add(6);modeLists[1].Add(7);
        modeLists[2].Add(1);modeLists[2].Add(3);modeLists[2].Add(5);
        modeLists[3].Add(1);modeLists[3].Add(2);modeLists[3].Add(3);modeLists[3].Add(5);modeLists[3].Add(6);modeLists[3].Add(8);
        modeLists[4].Add(3);modeLists[4].Add(5);modeLists[4].Add(6);modeLists[4].Add(8);

    }
    
    public static void PlayForgeSoundByMode(int mode, int tone = 1){

        // Tone moves the pick into a block of 8 forge ids. With tone 2, mode 1 and a pick of 3:
        // toneFix is 8 and the index is 8+3-1 = 10, which is forge sound 11. With 16 forge sounds,
        // only tones 1 and 2 keep every pool id in range.
        int toneFix = (tone - 1) * 8;
        int length = GameSound.modeLists[mode - 1].Count;
        // The integer Random.Range excludes its upper bound, so id runs from 1 to length and every
        // pool entry can be chosen.
        int id = Random.Range(1, length + 1);
        int targetId = GameSound.modeLists[mode - 1][id - 1];
        isSoundStart_forge[toneFix+targetId - 1] = true;
    }

    public static void PlaySystemSoundByMode(int mode){

        int length = GameSound.modeLists[mode - 1].Count;
        int id = Random.Range(1, length + 1);
        int targetId = GameSound.modeLists[mode - 1][id - 1];
        // System sounds use the pool id directly, with no tone offset.
        isSoundStart_system[targetId - 1] = true;
    }
    public static int modeCount = 5;
    public static List<int>[] modeLists = new List<int>[modeCount];
    public static int volume_forge = 50;
    public static int volume_other = 50;
    public static int volume_music = 50;
    public static bool soundChanged = false;
    public static bool musicBoxChanged = false;
    public static int currentMusicBoxId = 0;
    public static int nextMusicBoxId = 0;


    public static void PlayCombineCrystalSound(){
        // The integer range excludes 14, so this picks system sound 11, 12 or 13.
        PlaySystemSound(Random.Range(11, 14));
    }

    public static void PlayCombineItemSound(){
        // Picks system sound 14 or 15.
        PlaySystemSound(Random.Range(14, 16));
    }

    public static void PlayFeedExpSound(){
        // Picks system sound 16 or 17, where 17 is the highest system id.
        PlaySystemSound(Random.Range(16, 18));
    }
}
