/*
 * Process-wide static game state: the current scene and play mode, language, load-progress flags,
 * and shared queues of pending visual effects. The scene setter has side effects. Entering the
 * title picks a music page by the title's day/night hour, and entering the ending list marks its
 * statistics for recomputation and switches music. The class also holds lookups that work on text,
 * such as counting weather-absorb bullets and mapping a name to a SystemFunctionType.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStatus{
    private static SceneState currentSceneState = SceneState.loading;
    public static SceneState CurrentSceneState {
        get {
            return currentSceneState;
        }
        // The side effects run on every assignment, even when the new value equals the old one.
        set { 
            currentSceneState = value;
            if(currentSceneState == SceneState.title){
                // Hours 6 through 17 count as day and use music page 2; any other hour, such as 18
                // or 3, uses page 1.
                if (GameSlot.titleDayNightTime >= 6 && GameSlot.titleDayNightTime < 18){
                    GameSound.NewMusicPage(2);
                }else{
                    GameSound.NewMusicPage(1);
                }
            }else if(currentSceneState == SceneState.endinglist){
                // Every entry into the ending list forces its statistics to refresh before the
                // music switches.
                COEndingList.statisticsChanged = true;
                GameSound.NewMusicPage(3);
            }
        }
    }//当前状态
    /// <summary>
    /// This is a plain auto-property. The CurrentSceneState setter does not fill it in, so callers
    /// must store the previous state themselves.
    /// </summary>
    public static SceneState PreviousSceneState{get; set;}

    private static PlayMode currentPlayMode = PlayMode.story;//当前模式/玩法
    public static PlayMode CurrentPlayMode {
        get {
            return currentPlayMode;
        }
        set {
            currentPlayMode = value;
            // Every mode change is logged.
            Debug.Log("currentPlayMode=" + currentPlayMode);
        }
    }
    public static LanguageType currentLanguageType = LanguageType.chinese;//当前语系
    public static bool canControl = false;
    public static CombineBtnMode currentCombineMode = CombineBtnMode.combine_first;//当前合成方式：combine, inherit, enhance, enchant
    /// <summary>
    /// LoadManager sets this only in LoadSlots, after the texture loaders finish. It is not set as
    /// soon as the map XML parses.
    /// </summary>
    public static bool hasLoadMapData = false;
    public static bool hasLoadLanguage = false;
    public static bool hasLoadSound = false;
    public static bool hasLoadSlotData = false;
    public static bool hasLoadDisplay = false;
    public static bool hasLoadAll = false;
    public static float stateReadyCDTime = 0;
    public static int stateReadyShowCount = 0;
    /// <summary>
    /// These shared queues are held statically so that any script can add effect or progress
    /// requests to them.
    /// </summary>
    public static List<ItemPanelEffect> itemPanelEffectList = new List<ItemPanelEffect>();
    public static List<Vector2Int> targetItemProgressList = new List<Vector2Int>();
    public static List<Vector2Int> targetBagEnergyList = new List<Vector2Int>();
    public static List<Vector2Int> targetBagExpList = new List<Vector2Int>();
    public static List<EconomyFlowEffect> economyFlowEffectList = new List<EconomyFlowEffect>();
    public static Vector3 bagLvUpReportPosition = new Vector3(210,-380,0);
    public static bool heroGetDamage = false;
    public static bool monsterGetDamage = false;
    /// <summary>
    /// Recomputed on every read by a linear scan. The scan counts text bullets whose text equals
    /// either the hot or the cold absorb sentence in the loaded language pack, so SentenceBank must
    /// be loaded first.
    /// </summary>
    public static int weatherAbsorbTextBulletCount{
        get{
            int count = 0;
            for (int i = 1; i <= SuperTextBullet.superTextBulletList.Count; i++)
            {
                if ((SuperTextBullet.superTextBulletList[i - 1].text == SentenceBank.pack.sentences["abyss_bag_absorb_hot"].ToString())
                ||(SuperTextBullet.superTextBulletList[i - 1].text == SentenceBank.pack.sentences["abyss_bag_absorb_cold"].ToString()))
                {
                    count++;
                }
            }
            return count;
        } 
    }
    /// <summary>
    /// Compares each enum member's name with str exactly and case-sensitively. For example,
    /// "clearSlot" returns SystemFunctionType.clearSlot, and any unmatched string, including an
    /// empty one, returns none.
    /// </summary>
    public static SystemFunctionType GetSystemFunctionTypeByStr(string str)
    {
        foreach (SystemFunctionType ss in System.Enum.GetValues(typeof(SystemFunctionType)))
        {
            if(ss.ToString() == str){
                return ss;
            }
        }
        return SystemFunctionType.none;
    }
}
