/*
 * Holds the state of the COPanelList MonoBehaviour: GameObject references for the title, reading,
 * save/load, history, item, bag, abyss battle, survey and shop panels, plus component slots,
 * layout positions, touch values and timers. Private fields marked SerializeField get their values
 * from the scene or prefab Inspector. Unmarked private fields are never serialized, so each starts
 * at its C# default or initializer whenever the component is created. Constants and the static
 * flag are also outside Unity serialization, so they are fixed in code or set at runtime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every COPanelList instance and by any code that reads it
    /// through the class name. Unity does not serialize statics, so it never appears in the
    /// Inspector. It starts false and keeps whatever value was last assigned, even when a new scene
    /// loads.
    /// </summary>
    public static bool isEditModeOn = false;
    [SerializeField] GameObject title;
    [SerializeField] GameObject playing;
    [SerializeField] GameObject curtain;
    [SerializeField] GameObject effectsCurtain;
    /// <summary>
    /// Not serialized, so it is null until code assigns it. The same holds for each Text, Image and
    /// InputField field that sits next to a SerializeField GameObject in this class.
    /// </summary>
    Image imageCurtain;

    [SerializeField] GameObject btn_newGame;

    /// <summary>
    /// Not serialized, so it is Vector3.zero until code stores a position in it.
    /// </summary>
    Vector3 btn_newGame_startPosition;

    [SerializeField] GameObject title_total_layer;

    [SerializeField] GameObject pauseBack;
    Image pauseBackImage;

    [SerializeField] GameObject defaultReadSpeedStr;
    Text defaultReadSpeedStrText;

    [SerializeField] GameObject btnReadMode;
    Text btnReadModeText;

    [SerializeField] GameObject ExitSpeedSkipCurtain;

    [SerializeField] GameObject pause_panel_abyss;

    [SerializeField] GameObject pause_abyss_back;
    Image pause_abyss_back_image;

    [SerializeField] GameObject saveLoadExitBtn;
    [SerializeField] GameObject saveLoadTitle;
    /// <summary>
    /// This position and the end position below are both unserialized and start at (0,0,0). Any
    /// movement between them starts from that value until they are assigned.
    /// </summary>
    Vector3 saveLoadTitleStartPosition;
    Vector3 saveLoadTitleEndPosition;

    [SerializeField] GameObject saveLoadTitleStr;
    Text saveLoadTitleStrText;

    [SerializeField] GameObject saveSlotPageStr;
    Text saveSlotPageStrText;

    [SerializeField] GameObject saveAndLoadWhiteMask;
    Image saveAndLoadWhiteMaskImage;

    [SerializeField] GameObject historySentenceLayer;

    [SerializeField] GameObject historySentencePara;
    Text historySentenceParaText;

    [SerializeField] GameObject appVersionInHistoryLayer;
    Text appVersionInHistoryLayerText;

    [SerializeField] GameObject authorInfoTitle;
    [SerializeField] GameObject otherAuthorInfo;

    [SerializeField] GameObject btn_closeAuthorInfo;

    [SerializeField] GameObject thankAuthorPanel;

    [SerializeField] GameObject versionStr;
    Text versionStrText;

    [SerializeField] GameObject endingList;
    [SerializeField] GameObject endingListTitle;
    [SerializeField] GameObject endingListExitBtn;
    [SerializeField] GameObject endingListMoreInfo;

    /// <summary>
    /// Unlike the serialized bagCellBoard GameObject below it, this reference is not set in the
    /// Inspector and stays null until assigned in code.
    /// </summary>
    COItemBoard bagCellBoardCanvas;
    [SerializeField] GameObject bagCellBoard;

    [SerializeField] GameObject panelLockHint;

    [SerializeField] GameObject readRushHint;
    Text readRushHintText;

    /// <summary>
    /// Serialized Vector3, so its value comes from the Inspector. If no value is entered there, it
    /// is (0,0,0).
    /// </summary>
    [SerializeField] Vector3 bagExitPosition;

    /// <summary>
    /// Touch and click state is unserialized. The positions start at Vector3.zero, the ids at 0 and
    /// hasClickDown at false.
    /// </summary>
    Vector3 startPosition;
    int startPositionId;
    int endPositionId;
    bool hasClickDown;
    Vector3 endPosition;
    /// <summary>
    /// Initialized to -1 rather than the int default of 0, so its first value differs from every
    /// position id stored as 0.
    /// </summary>
    int prePositionId = -1;
    /// <summary>
    /// Starts at 0.
    /// </summary>
    float prePositionCD = 0;
    /// <summary>
    /// A const, so 0.3f is fixed in code and cannot be tuned per scene or per prefab.
    /// </summary>
    const float doubleClickDelta = 0.3f;

    [SerializeField] GameObject missionCountDownArea;
    [SerializeField] GameObject missionCountDownBar;
    [SerializeField] GameObject missionSkip;
    [SerializeField] GameObject missionCountDownTime;
    Text missionCountDownTimeText;

    [SerializeField] GameObject itemInfoPanel;
    [SerializeField] GameObject infoPanel;
    [SerializeField] GameObject btnForgePanel;
    [SerializeField] GameObject btnDissolvePanel;
    [SerializeField] GameObject btnAutoForgePanel;
    [SerializeField] GameObject btnAutoDissolvePanel;
    [SerializeField] GameObject btnForgePanelPic;
    [SerializeField] GameObject btnDissolvePanelPic;
    [SerializeField] GameObject btnAutoForgePanelPic;
    [SerializeField] GameObject btnAutoDissolvePanelPic;
    [SerializeField] GameObject btnAutoForgeToEndPanelPic;
    [SerializeField] GameObject btnAutoDissolveToEndPanelPic;
    [SerializeField] GameObject btnAutoForgeToEndStr;
    [SerializeField] GameObject btnAutoDissolveToEndStr;
    Text btnAutoForgeToEndStrText;
    Text btnAutoDissolveToEndStrText;
    [SerializeField] GameObject autoForgeTargeLvPanel;
    [SerializeField] GameObject autoDissolveTargetLvPanel;
    [SerializeField] GameObject autoForgeTargetLvStr;
    [SerializeField] GameObject autoDissolveTargetLvStr;
    /// <summary>
    /// Despite the Text suffix, this field and the next hold InputField components, not Text
    /// components.
    /// </summary>
    InputField autoForgeTargetLvStrText;
    InputField autoDissolveTargetLvStrText;

    [SerializeField] GameObject itemName;
    [SerializeField] GameObject itemLevel;
    [SerializeField] GameObject itemDesc;
    [SerializeField] GameObject itemProgressBar;
    [SerializeField] GameObject itemProgressValue;

    [SerializeField] GameObject itemInfoPanelExitBtn;

    Text itemNameText;
    Text itemLevelText;
    Text itemDescText;
    Text itemProgressValueText;


    //PanelBagInfo
    [SerializeField] GameObject bagEnergyBar;
    [SerializeField] GameObject bagEnergyValue;
    [SerializeField] GameObject bagExpBar;
    [SerializeField] GameObject bagExpValue;
    [SerializeField] GameObject bagLv;

    /// <summary>
    /// Plain ints that start at 0. They are separate from the Text fields below, which only display
    /// values.
    /// </summary>
    int currentBagEnergyValue;
    int currentBagExpValue;

    Text bagEnergyText;
    Text bagExpText;
    Text bagLvText;

    //AbyssResultLayer
    [SerializeField] Vector3 forgeResultPosition;
    [SerializeField] Vector3 forgeErrorPosition;
    [SerializeField] Vector3 energyGotResultPosition;
    [SerializeField] Vector3 expGotResultPosition;
    [SerializeField] Vector3 itemLvUpReportPosition;
    [SerializeField] Vector3 bagLvUpReportPosition;
    [SerializeField] Vector3 expGotFlowStartPosition;

    [SerializeField] GameObject storyParagraphBackBack;
    [SerializeField] GameObject storyParagraphBackLayer;
    /// <summary>
    /// Not serialized, unlike the two story background GameObjects above it, so it is null until
    /// assigned in code.
    /// </summary>
    GameObject storyParaBack;

    [SerializeField] GameObject storyAccHint;

    [SerializeField] GameObject storyParagraphStr;
    Text storyParagraphStrText;

    [SerializeField] GameObject storyParagraphTitleStr;
    Text storyParagraphTitleStrText;

    [SerializeField] GameObject storyParaExitBtn;

    //PlayingPanel
    [SerializeField] GameObject playingPanelMission;
    [SerializeField] GameObject playingPanelItemCell;

    [SerializeField] GameObject playingPanelBagInfo;

    [SerializeField] GameObject playingPanelPausePanel;

    [SerializeField] GameObject btn_rush_reading;

    [SerializeField] GameObject playingPanelAbyssFight;

    /// <summary>
    /// Show and hide positions for two playing panels. They are unserialized and start at (0,0,0)
    /// until code records real positions.
    /// </summary>
    Vector3 playingPanelMissionShowPosition;
    Vector3 playingPanelMissionHidePosition;
    Vector3 playingPanelItemCellShowPosition;
    Vector3 playingPanelItemCellHidePosition;

    [SerializeField] GameObject LayerSpeakCenter;

    [SerializeField] GameObject chapterBackPrefab;
    [SerializeField] GameObject chapterStageLayer;
    [SerializeField] GameObject currentMission;
    [SerializeField] GameObject missionCheck;
    [SerializeField] GameObject missionFail;
    Text currentMissionText;

    /// <summary>
    /// Compile-time constants of 150 and 70. Changing them means editing code; the Inspector cannot
    /// change them.
    /// </summary>
    const int bubbleHeight = 150;
    const int displaySideWidth = 70;

    //OtherModeList
    [SerializeField] GameObject btn_otherModeList;

    //Panel_otherFunctionList
    [SerializeField] GameObject panel_otherFunctionList;

    //Abyss_ChooseList_Panel
    [SerializeField] GameObject abyss_chooseList_panel;
    [SerializeField] GameObject heroChooseScrollBarInAbyss;
    [SerializeField] GameObject heroChoosedPanelInAbyss;

    //PanelBattleBarPlay
    [SerializeField] GameObject abyss_name_self;
    [SerializeField] GameObject abyss_hp_self;
    [SerializeField] GameObject abyss_atk_self;
    [SerializeField] GameObject abyss_name_enemy;
    [SerializeField] GameObject abyss_hp_enemy;
    [SerializeField] GameObject abyss_atk_enemy;

    Text abyss_name_self_text;
    Text abyss_hp_self_text;
    Text abyss_atk_self_text;
    Text abyss_name_enemy_text;
    Text abyss_hp_enemy_text;
    Text abyss_atk_enemy_text;

    //battlePanel CD variable
    [SerializeField] GameObject abyss_cdbar_self;
    [SerializeField] GameObject abyss_cdbar_enemy;

    //Abyss_BossBattle_Play
    [SerializeField] GameObject abyssSceneBackPic;
    Image abyssSceneBackPicImage;

    [SerializeField] GameObject abyss_countDown;
    Text abyss_countDown_text;

    [SerializeField] GameObject abyss_stageName;
    Text abyss_stageName_text;

    [SerializeField] GameObject abyss_countDown_skip;

    [SerializeField] GameObject heroErosionDef;
    [SerializeField] GameObject monsterErosionDef;

    [SerializeField] GameObject heroErosionDefBar;
    [SerializeField] GameObject monsterErosionDefBar;

    [SerializeField] GameObject heroErosionDefLv;
    [SerializeField] GameObject monsterErosionDefLv;

    Text heroErosionDefLvText;
    Text monsterErosionDefLvText;

    //PanelHeroInfo
    [SerializeField] GameObject abyss_hero_info_panel;
    [SerializeField] GameObject abyss_hero_name;
    [SerializeField] GameObject abyss_hero_weapon_info;
    [SerializeField] GameObject abyss_hero_head_info;
    [SerializeField] GameObject abyss_hero_body_info;
    [SerializeField] GameObject abyss_hero_leg_info;
    [SerializeField] GameObject abyss_hero_foot_info;
    [SerializeField] GameObject abyss_hero_set_eat_alert;
    [SerializeField] GameObject abyss_hero_set_equip_alert;
    [SerializeField] GameObject abyss_hero_set_brief_window;
    [SerializeField] GameObject abyss_hero_weapon_power_hint;

    Text abyss_hero_name_text;
    Text abyss_hero_weapon_info_text;
    Text abyss_hero_head_info_text;
    Text abyss_hero_body_info_text;
    Text abyss_hero_leg_info_text;
    Text abyss_hero_foot_info_text;
    Text abyss_hero_set_eat_alert_text;
    Text abyss_hero_set_equip_alert_text;
    Text abyss_hero_set_brief_window_text;
    Text abyss_hero_weapon_power_hint_text;

    [SerializeField] GameObject heroBody;
    Image heroBodyImage;
    [SerializeField] GameObject enemyBody;
    Image enemyBodyImage;

    [SerializeField] GameObject abyss_rankinglist_panel;
    [SerializeField] GameObject abyss_rankinglist_order_list;
    [SerializeField] GameObject abyss_rankinglist_name_list;
    [SerializeField] GameObject abyss_rankinglist_stage_list;
    [SerializeField] GameObject abyss_rankinglist_time_list;

    Text abyss_rankinglist_order_list_text;
    Text abyss_rankinglist_name_list_text;
    Text abyss_rankinglist_stage_list_text;
    Text abyss_rankinglist_time_list_text;

    //abyss battle time control
    [SerializeField] GameObject abyss_roundTime_hint;

    Text abyss_roundTime_hint_text;

    //Abyss Fight UI Setting
    [SerializeField] GameObject abyssFightUISettingArea;

    [SerializeField] GameObject abyssFightUISettingPageId;
    [SerializeField] GameObject abyssFightUISettingX;
    [SerializeField] GameObject abyssFightUISettingY;
    [SerializeField] GameObject abyssFightUISettingWidth;
    [SerializeField] GameObject abyssFightUISettingHeight;

    Text abyssFightUISettingPageIdText;
    Text abyssFightUISettingXText;
    Text abyssFightUISettingYText;
    Text abyssFightUISettingWidthText;
    Text abyssFightUISettingHeightText;


    //Abyss Survey
    [SerializeField] GameObject surveyLayer;
    [SerializeField] GameObject surveyQuestion;
    Text surveyQuestionText;
    [SerializeField] GameObject surveyPageId;
    Text surveyPageIdText;
    [SerializeField] GameObject surveyBtnPre;
    [SerializeField] GameObject surveyBtnNext;
    [SerializeField] GameObject surveyBtnComplete;

    /// <summary>
    /// Color is a struct, so both fields start as (0,0,0,0), a fully transparent black, until code
    /// assigns them.
    /// </summary>
    Color std_color_1;
    Color std_color_2;

    //Abyss Combine
    [SerializeField] GameObject btn_combine_panel;

    //Abyss Shop
    [SerializeField] GameObject shopTotalPanel;
    [SerializeField] GameObject shopMainPanel;
    [SerializeField] GameObject shopBoardPanel;
    COItemBoard shopBoardPanelCanvas;
    [SerializeField] GameObject shopItemInfoPanel;
    [SerializeField] GameObject abyssShopCursor;
    Image abyssShopCursorImage;
    /// <summary>
    /// Like the standard colors above, both shop colors start fully transparent, with every channel
    /// at 0, until assigned.
    /// </summary>
    Color shop_color_1;
    Color shop_color_2;
    [SerializeField] GameObject shopRefreshBtn;
    [SerializeField] GameObject abyssStartLayoutSaveBtn;
    [SerializeField] GameObject abyssStartLayoutLoadBtn;
    [SerializeField] GameObject shopItemNameStr;
    Text shopItemNameStrText;
    [SerializeField] GameObject shopItemPriceStr;
    Text shopItemPriceStrText;
    [SerializeField] GameObject shopItemDescStr;
    Text shopItemDescStrText;
    [SerializeField] GameObject shopItemConfirmStr;
    Text shopItemConfirmStrText;
    [SerializeField] GameObject shopMoneyStr;
    Text shopMoneyStrText;
    [SerializeField] GameObject shousu;
    Text shousuText;

    //main menu atmosphere effect
    [SerializeField] GameObject playingBackLayer_mask;
    Image playingBackLayer_mask_image;

    /// <summary>
    /// Starts at 0. The flag below starts false, and only the class's own code can change either
    /// value.
    /// </summary>
    int preSceneBackId;
    bool isSwitchingPlayingBackCR = false;

    [SerializeField] GameObject zoomingEndingTree;

    [SerializeField] GameObject endingListMoreInfoBtn;
    /// <summary>
    /// Unserialized position that starts at (0,0,0). It has no Inspector value to fall back on.
    /// </summary>
    Vector3 endingListMoreInfoBtnPositionBeforeZoom;
    /// <summary>
    /// The touch flag starts false and the starting distance starts at 0f.
    /// </summary>
    bool IsTouchedInEndingList = false;
    float startTouchDistanceInEndingList = 0f;

    /// <summary>
    /// This list and the two position lists after it are serialized independently. The Inspector
    /// lets each one have its own length, and nothing in these declarations makes the counts match.
    /// </summary>
    [SerializeField] List<GameObject> otherModePanel;
    [SerializeField] List<Vector3> otherModePanelHidePosition;
    [SerializeField] List<Vector3> otherModePanelShowPosition;

    [SerializeField] GameObject otherModeExitBack;

    //abyss camera effect condition
    float abyssNextHitDieWarningCD = 0;

    /// <summary>
    /// Starts at 0, and the flag below starts false.
    /// </summary>
    float lowWaterLevelHintCD = 0;
    bool hasTrySuckWaterWithOutShake = false;

    /// <summary>
    /// Starts false and is not serialized, so it cannot be preset from the scene.
    /// </summary>
    bool isInAbyssLayoutAutoSaving = false;
}
