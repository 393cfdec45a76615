/*
 * Holds the serialized scene references and cached UI component arrays for many of the panel's
 * screens, and implements two flows. The abyss fight UI setting flow edits one hero's fightUIRect
 * at a time, picked by the 1-based editAbyssHeroId, and mirrors it onto the hero and enemy
 * previews. The survey flow runs through MapDataLib.survey: StartSurvey enters the survey state
 * and scales the layer in. Choice and page buttons change the survey model and then redraw
 * everything through UpdateSurveyChoiceTexts. TryCompleteSurvey finishes only once every question
 * is answered; it then saves, uploads when online and scales the layer out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// Scales the survey layer out over about 0.6 s. Starting from full size, each frame lerps 15 *
    /// deltaTime of the remaining way toward zero, about a quarter per frame at 60 fps. The scale
    /// then snaps to exactly zero, because the ease never fully arrives.
    /// </summary>
    IEnumerator EndSurveyCR()
    {
        surveyLayer.transform.localScale = Vector3.one;
        for (float t = 0; t <=0.6f; t+=Time.deltaTime)
        {
            surveyLayer.transform.localScale = Vector3.Lerp(surveyLayer.transform.localScale, Vector3.zero, 15.0f*Time.deltaTime);
            yield return 0;
        }
        surveyLayer.transform.localScale = Vector3.zero;
    }

    #region title
    /// <summary>
    /// Serialized fields keep the values saved in the Unity inspector; the sizes and vectors
    /// written here are only defaults for a freshly added component.
    /// </summary>
    [SerializeField]
    GameObject[] leaf = new GameObject[2];
    Vector3 titleMovePosition = new Vector3(-213f, 372f, 0f);
    Vector3 titleTargetScale = new Vector3(1.8f,1.8f,1.8f);

    #endregion

    #region manual pause
    [SerializeField]
    GameObject[] btnsPause = new GameObject[7];
    /// <summary>
    /// One stored position slot per pause button.
    /// </summary>
    Vector3[] btnsPausePosition = new Vector3[7];

    [SerializeField]
    GameObject[] btnsAbyssPause = new GameObject[3];
    Vector3[] btnsAbyssPausePosition = new Vector3[3];
    #endregion

    #region manual save and load

    [SerializeField]
    GameObject[] btnSaveLoadSlot = new GameObject[8];
    Vector3[] btnSaveSlotStartPosition = new Vector3[8];
    Vector3[] btnSaveSlotEndPosition = new Vector3[8];
    Vector3[] btnLoadSlotStartPosition = new Vector3[8];
    Vector3[] btnLoadSlotEndPosition = new Vector3[8];

    [SerializeField]
    GameObject[] btnSaveLoadSlotBrief = new GameObject[7];
    Text[] btnSaveLoadSlotBriefText = new Text[7];
    [SerializeField]
    GameObject[] btnSaveLoadSlotId = new GameObject[7];
    Text[] btnSaveLoadSlotIdText = new Text[7];
    #endregion

    #region manual history log
    Vector3 targetHistorySentenceWindowsPosition = new Vector3(0,320,0);
    #endregion

    #region manual main
    [SerializeField]
    GameObject[] mainAuthor = new GameObject[3];
    /// <summary>
    /// Start and target positions and rotations for the three author entries, with separate targets
    /// for moving in and moving out.
    /// </summary>
    [SerializeField]
    Vector3[] mainAuthorStartPosition = new Vector3[3];
    [SerializeField]
    Vector3[] mainAuthorStartRotation = new Vector3[3];
    [SerializeField]
    Vector3[] mainAuthorTargetPositionIn = new Vector3[3];
    [SerializeField]
    Vector3[] mainAuthorTargetPositionOut = new Vector3[3];
    [SerializeField]
    Vector3[] mainAuthorTargetRotationIn = new Vector3[3];
    [SerializeField]
    Vector3[] mainAuthorTargetRotationOut = new Vector3[3];
    
    Vector3 authorInfoTitleStartPosition = new Vector3(0, 530, 0);
    Vector3 authorInfoTitleTargetPosition = new Vector3(0,440,0);

    Vector3 otherAuthorInfoStartPosition = new Vector3(0, -700, 0);
    Vector3 otherAuthorInfoTargetPosition = new Vector3(0, -360, 0);
    #endregion

    #region ending tree

    Vector3 endingListMoreInfoStartPosition = new Vector3(-185, 343, 0);
    #endregion

    #region auto

    [SerializeField]
    GameObject[] autoForgeTitle = new GameObject[4];
    Text[] autoForgeTitleText = new Text[4];

    [SerializeField]
    List<GameObject> dragHintBack = new List<GameObject>();
    [SerializeField]
    List<GameObject> dragHint = new List<GameObject>();
    List<Text> dragHintText = new List<Text>();
    #endregion 

    #region playing

    [SerializeField]
    float info_panel_trans_speed1 = 5;
    [SerializeField]
    float bar_trans_speed = 5;

    /// <summary>
    /// Near-black, fully opaque colour for story paragraph text.
    /// </summary>
    Color storyParagraphTextColor = new Color(0.1f,0.1f,0.1f,1f);
    [SerializeField]
    GameObject[] storyParaBackPrefab = new GameObject[3];


    [SerializeField]
    GameObject[] bubblePrefab = new GameObject[7];
    [SerializeField]
    Vector3[] startBubblePosition = new Vector3[2];
    List<GameObject> newBubbleList = new List<GameObject>();
    List<SpeakBubbleUnit> bubbleUnitList = new List<SpeakBubbleUnit>();
    GameObject[] bubbleArray = new GameObject[6];
    SpeakBubbleUnit[] bubbleUnitArray = new SpeakBubbleUnit[6];

    [SerializeField]
    List<Texture2D> abyssScenePrefab = new List<Texture2D>();
    #endregion 



    #region buff debuff
    [SerializeField]
    GameObject[] heroDebuffs = new GameObject[2];
    [SerializeField]
    GameObject[] monsterDebuffs = new GameObject[2];
    [SerializeField]
    GameObject[] heroDebuffsBar = new GameObject[2];
    [SerializeField]
    GameObject[] monsterDebuffsBar = new GameObject[2];
    [SerializeField]
    GameObject[] heroDebuffsLv = new GameObject[2];
    [SerializeField]
    GameObject[] monsterDebuffsLv = new GameObject[2];
    Text[] heroDebuffsLvText = new Text[2];
    Text[] monsterDebuffsLvText = new Text[2];

    [SerializeField]
    GameObject[] heroBuffs = new GameObject[3];
    [SerializeField]
    GameObject[] monsterBuffs = new GameObject[3];
    [SerializeField]
    GameObject[] heroBuffsBar = new GameObject[3];
    [SerializeField]
    GameObject[] monsterBuffsBar = new GameObject[3];
    [SerializeField]
    GameObject[] heroBuffsLv = new GameObject[3];
    [SerializeField]
    GameObject[] monsterBuffsLv = new GameObject[3];
    [SerializeField]
    GameObject[] heroBuffsIcon = new GameObject[3];
    [SerializeField]
    GameObject[] monsterBuffsIcon = new GameObject[3];
    Text[] heroBuffsLvText = new Text[3];
    Text[] monsterBuffsLvText = new Text[3];
    Image[] heroBuffsIconImage = new Image[3];
    Image[] monsterBuffsIconImage = new Image[3];
    Image[] heroBuffsBarImage = new Image[3];
    Image[] monsterBuffsBarImage= new Image[3];
    #endregion

    #region abyss equip take-down buttons and exp bars
    [SerializeField]
    GameObject[] abyss_takeDownEquip_btns = new GameObject[5];
    [SerializeField]
    GameObject[] abyss_equip_exp_bar = new GameObject[5];
    #endregion 

    #region survey choices
    [SerializeField]
    GameObject[] surveyChoiceBtn = new GameObject[9];
    [SerializeField]
    GameObject[] surveyChoiceStr = new GameObject[9];
    /// <summary>
    /// Text components of the nine choice labels; UpdateSurveyChoiceTexts writes to them, so they
    /// must be cached before a survey is shown.
    /// </summary>
    Text[] surveyChoiceStrText = new Text[9];
    /// <summary>
    /// A mark is shown by scaling it to one and hidden by scaling it to zero.
    /// </summary>
    [SerializeField]
    GameObject[] surveyChoiceMark = new GameObject[9];
    #endregion

    #region check layers
    [SerializeField]
    List<GameObject> checkLayerList_Show = new List<GameObject>();
    [SerializeField]
    List<GameObject> checkLayerList_Hide = new List<GameObject>();
    #endregion

    #region combine mode
    /// <summary>
    /// Hex colour strings for the combine mode buttons.
    /// </summary>
    string std_color_str_1 = "#8D7A69";
    string std_color_str_2 = "#FFF3D0";
    [SerializeField]
    GameObject[] btn_combine_mode = new GameObject[3];
    [SerializeField]
    GameObject[] btn_combine_mode_str = new GameObject[3];
    Image[] btn_combine_mode_image = new Image[3];
    Text[] btn_combine_mode_str_text = new Text[3];
    #endregion

    #region shop
    string shop_color_str_1 = "#EFE3CF";
    string shop_color_str_2 = "#9A9979";
    [SerializeField]
    GameObject[] shopBtn = new GameObject[2];
    [SerializeField]
    GameObject[] shopBtnIcon = new GameObject[2];
    [SerializeField]
    GameObject[] shopBtnStr = new GameObject[2];
    Image[] shopBtnImage = new Image[2];
    Image[] shopBtnIconImage = new Image[2];
    Text[] shopBtnStrText = new Text[2];
    #endregion

    #region transitions
    [SerializeField]
    List<GameObject> playingBackLayer_list = new List<GameObject>();
    [SerializeField]
    float transTime = 0.6f;
    List<GameObject> leavesInTitle = new List<GameObject>();
    Vector3 endingTreeTargetPositionBeforeZoom = new Vector3(72f, -1900f, 0f);
    Touch[] startTouchInEndingList = new Touch[2];
    Vector3 catShowPosition = new Vector3(227f, -99f, 0f);
    Vector3 catHidePosition = new Vector3(326f, -239f, 0f);
    Vector3 otherFunctionPanelShowPosition = new Vector3(0f, 0f, 0f);
    Vector3 otherFunctionPanelHidePosition = new Vector3(0f, -960f, 0f);
    #endregion

    #region abyss fight ui setting and survey
    /// <summary>
    /// 1-based index into MapDataLib.abyss.abyssHeroList; every list access subtracts 1, so it must
    /// stay between 1 and the list's Count.
    /// </summary>
    int editAbyssHeroId = 1;

    /// <summary>
    /// Adds delta to the current hero's fightUIRect height, taken as given: height 300 with delta
    /// -20 gives 280. Rect is a struct, so the rectangle is rebuilt and written back; changing a
    /// copy alone would not reach the list. Both previews get the new size while their positions
    /// stay put.
    /// </summary>
    public void ChangeHeroHeightInAbyssFightUISetting(int delta)
    {
        Rect newRect = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect;
        newRect = new Rect(newRect.x,newRect.y,newRect.width,newRect.height + delta);
        MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect = newRect;
        abyssFightUISettingHeightText.text = newRect.height.ToString();
        heroBody.GetComponent<RectTransform>().sizeDelta = new Vector2(newRect.width, newRect.height);
        enemyBody.GetComponent<RectTransform>().sizeDelta = new Vector2(newRect.width, newRect.height);
        
    }

    /// <summary>
    /// Shows which hero is being edited, as in 2/5, and fills both sides with that hero's name and
    /// dashes for hp and attack. Each call builds a new sprite from the hero's picture and gives it
    /// to both previews. The sprite spans the whole texture, with its pivot at the centre.
    /// </summary>
    void UpdateHeroIdInAbyssFightUISetting()
    {
        abyssFightUISettingPageIdText.text = editAbyssHeroId +"/"+ MapDataLib.abyss.abyssHeroList.Count;

        abyss_name_self_text.text = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].name;
        abyss_hp_self_text.text = "---";
        abyss_atk_self_text.text = "---";

        abyss_name_enemy_text.text = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].name;
        abyss_hp_enemy_text.text = "---";
        abyss_atk_enemy_text.text = "---";

        heroBodyImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[editAbyssHeroId - 1], new Rect(0.0f, 0.0f, MapDataAbyss.abyssHeroPic[editAbyssHeroId - 1].width, MapDataAbyss.abyssHeroPic[editAbyssHeroId - 1].height), new Vector2(0.5f, 0.5f));
        enemyBodyImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[editAbyssHeroId - 1], new Rect(0.0f, 0.0f, MapDataAbyss.abyssHeroPic[editAbyssHeroId - 1].width, MapDataAbyss.abyssHeroPic[editAbyssHeroId - 1].height), new Vector2(0.5f, 0.5f));
        
    }

    /// <summary>
    /// Applies the stored rectangle to the previews with the enemy mirrored across x = 0, so x =
    /// -200 puts the hero at -200 and the enemy at 200. Both previews take the same width and
    /// height, and the four readouts show the raw values.
    /// </summary>
    void UpdateHeroRectInAbyssFightUISetting()
    {
        Rect newRect = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect;

        heroBody.transform.localPosition = new Vector3(newRect.x, newRect.y, 0);
        heroBody.GetComponent<RectTransform>().sizeDelta = new Vector2(newRect.width, newRect.height);
        enemyBody.transform.localPosition = new Vector3(-newRect.x, newRect.y, 0);
        enemyBody.GetComponent<RectTransform>().sizeDelta = new Vector2(newRect.width, newRect.height);

        abyssFightUISettingXText.text = newRect.x.ToString();
        abyssFightUISettingYText.text = newRect.y.ToString();
        abyssFightUISettingWidthText.text = newRect.width.ToString();
        abyssFightUISettingHeightText.text = newRect.height.ToString();
    }

    /// <summary>
    /// The page is reset to 1 before UpdateSurveyChoiceTexts reads the current question. The
    /// scale-in coroutine is stopped by name first, so only one copy runs after a restart.
    /// </summary>
    void StartSurvey()
    {
        GameStatus.CurrentSceneState = SceneState.survey;
        GameSound.NewMusicPage(0);
        StopCoroutine("StartSurveyCR");
        StartCoroutine("StartSurveyCR");
        MapDataLib.survey.currentPage = 1;
        UpdateSurveyChoiceTexts();
    }

    IEnumerator StartSurveyCR()
    {
        surveyLayer.transform.localScale =Vector3.zero;
        for (float t = 0; t <=0.6f; t+=Time.deltaTime)
        {
            surveyLayer.transform.localScale = Vector3.Lerp(surveyLayer.transform.localScale, Vector3.one, 15.0f*Time.deltaTime);
            yield return 0;
        }
        surveyLayer.transform.localScale = Vector3.one;
    }


    /// <summary>
    /// Lets the current question record the pick at position, then redraws so the marks follow the
    /// new chooseState.
    /// </summary>
    public void MakeSurveyChoice(int position)
    {
        MapDataLib.survey.CurrentQuestion.Choose(position);
        UpdateSurveyChoiceTexts();
    }

    /// <summary>
    /// Saves the answers before leaving the page, then moves by delta and clamps to
    /// 1..questions.Count. Example: with 10 questions, page 10 and delta +1 give 11, clamped back
    /// to 10. With no questions, the upper clamp can leave the page at 0.
    /// </summary>
    public void ChangeSurveyPage(int delta)
    {
        MapDataLib.survey.SaveSurveyData();
        MapDataLib.survey.currentPage += delta;
        
        if (MapDataLib.survey.currentPage < 1)
        {
            MapDataLib.survey.currentPage = 1;
        }
        else if (MapDataLib.survey.currentPage > MapDataLib.survey.questions.Count)
        {
            MapDataLib.survey.currentPage = MapDataLib.survey.questions.Count;
        }
        UpdateSurveyChoiceTexts();
    }

    void UpdateSurveyChoiceTexts()
    {
        MapDataLib.survey.Output();
        Debug.Log(MapDataLib.survey.CurrentQuestion.OutputStr);

        surveyQuestionText.text = MapDataLib.survey.CurrentQuestion.title;

        // Nine fixed choice slots. Slots up to chooseList.Count show their text, and the rest are
        // hidden along with their marks by scaling to zero.
        for (int i = 1; i <= 9; ++i)
        {
            if (i <= MapDataLib.survey.CurrentQuestion.chooseList.Count)
            {
                surveyChoiceBtn[i-1].transform.localScale = Vector3.one;
                surveyChoiceStrText[i-1].text = MapDataLib.survey.CurrentQuestion.chooseList[i - 1];
                // chooseState is read at the same position as chooseList. If it is shorter, the
                // exception is caught and logged, and that mark keeps its previous scale.
                try
                {
                    if(MapDataLib.survey.CurrentQuestion.chooseState[i-1] == 1)
                    {
                        surveyChoiceMark[i-1].transform.localScale = Vector3.one;
                    }
                    else
                    {
                        surveyChoiceMark[i-1].transform.localScale = Vector3.zero;
                    }
                }
                catch
                {
                    Debug.Log("error i = "+i+",error chooseState.count = "+ MapDataLib.survey.CurrentQuestion.chooseState.Count);
                }
                
            }
            else
            {
                surveyChoiceBtn[i-1].transform.localScale = Vector3.zero;
                surveyChoiceMark[i-1].transform.localScale = Vector3.zero;
            }
        }

        surveyPageIdText.text = MapDataLib.survey.CurrentPageStr;

        // The first-page test runs first, so a page that is both first and last gets the
        // first-page layout with only Next. The last page shows Previous and Complete, and middle
        // pages show Previous and Next.
        if (MapDataLib.survey.IsFirstPage)
        {
            surveyBtnPre.transform.localScale = Vector3.zero;
            surveyBtnNext.transform.localScale = Vector3.one;
            surveyBtnComplete.transform.localScale = Vector3.zero;
        }
        else if (MapDataLib.survey.IsLastPage)
        {
            surveyBtnPre.transform.localScale = Vector3.one;
            surveyBtnNext.transform.localScale = Vector3.zero;
            surveyBtnComplete.transform.localScale = Vector3.one;
        }
        else
        {
            surveyBtnPre.transform.localScale = Vector3.one;
            surveyBtnNext.transform.localScale = Vector3.one;
            surveyBtnComplete.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Completion requires every question to be answered; otherwise a localized error box is queued
    /// and the survey stays open.
    /// </summary>
    public void TryCompleteSurvey()
    {
        if (MapDataLib.survey.HasAllChoosed)
        {
            CompleteSurvey();
        }
        else
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["abyss_survey_uncomplete_error"].ToString(), SystemFunctionType.none, false));
        }
        
    }
    /// <summary>
    /// Switches to the abyss choose state and saves locally first, so the answers persist even when
    /// the upload is skipped. With no network reachability, an error box is queued instead of
    /// calling UploadSurvey. Either way, the layer scales out.
    /// </summary>
    void CompleteSurvey()
    {
        GameStatus.CurrentSceneState = SceneState.abyss_choose;
        MapDataLib.survey.SaveSurveyData();
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["abyss_survey_upload_wrong"].ToString(), SystemFunctionType.none, false));
        }
        else
        {
            GameSlot.UploadSurvey();
        }
        
        StopCoroutine("EndSurveyCR");
        StartCoroutine("EndSurveyCR");
    }
    #endregion
}
