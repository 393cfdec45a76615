/*
 * Drives the abyss hero-choice screen: it builds one HeroBar per abyss hero in a scrolling list,
 * fills the detail panel for the chosen hero, and animates that panel and the ranking-list help
 * panel in and out. Public static flags let other code request work, and Update reads and clears
 * each of them once per frame. InitBarList must run before bar texts can refresh, because it is
 * what sets hasLoadUITexts. The level restriction and the start weapon are kept in static fields,
 * and button handlers edit them and then redraw the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COAbyss : MonoBehaviour
{
    // 虚渊

    [SerializeField]
    private GameObject HeroBarPrefab;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private GameObject back;

    [SerializeField]
    private GameObject heroChooseScrollBarInAbyss;

    /// <summary>
    /// Bars made by InitBarList, in id order, so index i-1 holds the bar with id i when a full list
    /// is built.
    /// </summary>
    private List<GameObject> heroList = new List<GameObject>();

    /// <summary>
    /// Set only after InitBarList finishes without an exception, and until then UpdateAbyssHeroList
    /// leaves abyssHeroChanged pending.
    /// </summary>
    private bool hasLoadUITexts = false;

    /// <summary>
    /// Local position of the first bar, which InitBarList recomputes from the content height.
    /// </summary>
    private Vector3 startPosition = new Vector3(-9, 120, 0);

    public static bool abyssHeroChanged = false;

    public static bool toRemember_heroListLastScrollPosition = false;

    public static float heroListLastScrollPosition = 1;

    public static bool readyToChangeHeroInfo = false;

    /// <summary>
    /// Vertical spacing between bar centres, also used to size the scroll content.
    /// </summary>
    const int heightDelta = 300;

    [SerializeField]
    private GameObject heroName;

    [SerializeField]
    private GameObject maxLv;

    [SerializeField]
    private GameObject job;

    [SerializeField]
    private GameObject desc;

    [SerializeField]
    private GameObject attributes;

    [SerializeField]
    private GameObject isRestrict;

    [SerializeField]
    private GameObject restrictLv;

    [SerializeField]
    private GameObject confirmBtnStr;

    private Text heroNameText;

    private Text maxLvText;

    private Text jobText;

    private Text descText;

    private Text attributesText;

    private Text isRestrictText;

    private Text restrictLvText;

    private Text confirmBtnStrText;

    /// <summary>
    /// Decides whether the confirm button offers restrictLevel instead of the hero's own level.
    /// </summary>
    public static bool IsRestrictLevel = false;

    /// <summary>
    /// AdjustRestrictLevel keeps this between 1 and the chosen hero's level before it is displayed.
    /// </summary>
    public static int restrictLevel = 1;

    [SerializeField]
    private GameObject heroChoosedPanel;

    [SerializeField]
    private GameObject restrictLvPanel;

    public static bool readyToOpenHeroChoosedPanel = false;

    [SerializeField]
    private GameObject outputSettingBtn;

    [SerializeField]
    private GameObject switchToFightUISettingBtn;

    [SerializeField]
    private GameObject rankingListHelpPanel;

    [SerializeField]
    private GameObject rankingListHelp_helpTitleStr;

    private Text rankingListHelp_helpTitleStrText;

    [SerializeField]
    private GameObject rankingListHelp_helpDescStr;

    private Text rankingListHelp_helpDescStrText;

    [SerializeField]
    private GameObject rankingListHelp_secretHintStr;

    private Text rankingListHelp_secretHintStrText;

    [SerializeField]
    private GameObject rankingListHelp_secretBtn;

    /// <summary>
    /// Start weapon choice, cycled within 1 to 3 by ChangeInitWeaponType and mapped to an item by
    /// InitWeaponName.
    /// </summary>
    public static int initWeaponType = 1;

    [SerializeField]
    private GameObject initWeaponTypeStr;

    private Text initWeaponTypeStrText;

    void Start()
    {
        heroNameText = heroName.GetComponent<Text>();
        maxLvText = maxLv.GetComponent<Text>();
        jobText = job.GetComponent<Text>();

        descText = desc.GetComponent<Text>();

        attributesText = attributes.GetComponent<Text>();

        isRestrictText = isRestrict.GetComponent<Text>();
        restrictLvText = restrictLv.GetComponent<Text>();
        confirmBtnStrText = confirmBtnStr.GetComponent<Text>();

        // Both pop-up panels start hidden at zero scale, and the coroutines below grow or slide
        // them in when they are opened.
        heroChoosedPanel.transform.localScale = Vector3.zero;
        rankingListHelpPanel.transform.localScale = Vector3.zero;

        rankingListHelp_helpTitleStrText = rankingListHelp_helpTitleStr.GetComponent<Text>();
        rankingListHelp_helpDescStrText = rankingListHelp_helpDescStr.GetComponent<Text>();
        rankingListHelp_secretHintStrText = rankingListHelp_secretHintStr.GetComponent<Text>();

        // The two coordinate-export buttons are shown only while COPanelList.isEditModeOn is set.
        if (COPanelList.isEditModeOn)
        {
            outputSettingBtn.transform.localScale = Vector3.one;

            switchToFightUISettingBtn.transform.localScale = Vector3.one;
        }
        else
        {
            outputSettingBtn.transform.localScale = Vector3.zero;

            switchToFightUISettingBtn.transform.localScale = Vector3.zero;
        }

        initWeaponTypeStrText = initWeaponTypeStr.GetComponent<Text>();
    }
    void Update()
    {
        Cheat();

        // The bar list refreshes and an open request is honoured only in the three choosing
        // states. Once the state becomes abyss_hero_choosed, the list stops refreshing until the
        // panel is closed.
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose || GameStatus.CurrentSceneState == SceneState.abyss_transing
            || GameStatus.CurrentSceneState == SceneState.abyss_choose_ui_setting)
        {
            UpdateAbyssHeroList();
            if (readyToOpenHeroChoosedPanel)
            {
                readyToOpenHeroChoosedPanel = false;
                UpdateAbyssChoosedHeroInfo();
                GameStatus.CurrentSceneState = SceneState.abyss_hero_choosed;
                // The coroutines are started by name so that StopCoroutine with the same name can
                // cancel a running open or close animation first. Without that, both animations
                // would drive the panel's scale at once.
                StopCoroutine("CloseHeroChoosedInAbyssCR");
                StopCoroutine("ChoosedHeroInAbyssCR");
                StartCoroutine("ChoosedHeroInAbyssCR");
            }
        }
        if (toRemember_heroListLastScrollPosition)
        {
            toRemember_heroListLastScrollPosition = false;
            RememberLastPosition();
        }
        // This check runs in any scene state, so the detail text can be redrawn while the panel is
        // open.
        if (readyToChangeHeroInfo)
        {
            readyToChangeHeroInfo = false;
            UpdateAbyssChoosedHeroInfo();
        }
    }

    private void Cheat()
    {
        // Releasing S logs each bar's local position and parent name to the console.
        if (Input.GetKeyUp(KeyCode.S))
        {
            for (int i = 1; i <= heroList.Count; i++)
            {
                Debug.Log(heroList[i-1].transform.localPosition);
                Debug.Log(heroList[i-1].transform.parent.name);
            }
        }
    }

    public void OutputChooseUIRectString()
    {
        // Joins every hero's chooseUIRectStr under a header, with a newline between entries and
        // none after the last. The result goes to the system clipboard, and then a confirmation
        // box is queued.
        string str = "选择界面坐标：\n";
        int iMax = MapDataLib.abyss.abyssHeroList.Count;
        for (int i = 1; i <= (iMax - 1); i++)
        {
            str = str + MapDataLib.abyss.abyssHeroList[i - 1].chooseUIRectStr + "\n";
        }
        str = str + MapDataLib.abyss.abyssHeroList[iMax - 1].chooseUIRectStr;

        GUIUtility.systemCopyBuffer = str;
        COMsgbox.newMsgBoxList.Add(new MsgBox("复制完成", "坐标配置已复制到剪贴板", SystemFunctionType.none, false));
    }

    public void OutputFightUIRectString()
    {
        // Same as OutputChooseUIRectString, but it uses each hero's fightUIRectStr.
        string str = "战斗界面坐标：\n";
        int iMax = MapDataLib.abyss.abyssHeroList.Count;
        for (int i = 1; i <= (iMax - 1); i++)
        {
            str = str + MapDataLib.abyss.abyssHeroList[i - 1].fightUIRectStr + "\n";
        }
        str = str + MapDataLib.abyss.abyssHeroList[iMax - 1].fightUIRectStr;

        GUIUtility.systemCopyBuffer = str;
        COMsgbox.newMsgBoxList.Add(new MsgBox("复制完成", "坐标配置已复制到剪贴板", SystemFunctionType.none, false));
    }
    public void InitBarList()
    {
        try
        {
            int listEndDelta = 0;
            // Example: with GameSlot.AbyssHeroCount of 22, heightAll is 22*300+120 = 6720 and the
            // first bar sits at y = 3360-90-150 = 3120. Bar i sits 300*(i-1) lower, which puts bar
            // 22 at -3180, 180 above the content's bottom edge at -3360.
            int heightAll = GameSlot.AbyssHeroCount * heightDelta + 120;
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(540, heightAll);
            startPosition = new Vector3(-9, heightAll * 0.5f - 90 - 150 - listEndDelta, 0);

            Debug.Log("startposition = " + startPosition);
            // When LoadManager.isFisherVersion is set, only one bar is built, with id 22, and the
            // unlock case of list entry 21 is set to none.
            if (LoadManager.isFisherVersion)
            {
                heroList.Add(Instantiate(HeroBarPrefab, back.transform));
                heroList[0].transform.parent = back.transform;
                heroList[0].transform.localPosition = startPosition;
                heroList[0].GetComponent<HeroBar>().id = 22;

                MapDataLib.abyss.abyssHeroList[21].unlockCaseType = AbyssUnlockType.none;
            }
            else
            {
                for (int i = 1; i <= GameSlot.AbyssHeroCount; i++)
                {
                    heroList.Add(Instantiate(HeroBarPrefab, back.transform));
                    heroList[i - 1].transform.parent = back.transform;
                    heroList[i - 1].transform.localPosition = startPosition - new Vector3(0, heightDelta, 0) * (i - 1);
                    // Ids are 1-based, like currentChoosedAbyssHero, which this class turns into a
                    // list index by subtracting one.
                    heroList[i - 1].GetComponent<HeroBar>().id = i;
                }
            }

            // Reached only if every step above succeeded. An exception is swallowed by the empty
            // catch, which leaves this false and bar refreshes disabled.
            hasLoadUITexts = true;
        }
        catch
        {
        }
    }
    private void UpdateAbyssHeroList()
    {
        // The change flag is cleared only once bars exist, so a change flagged before InitBarList
        // waits until the bars can load it.
        if (abyssHeroChanged && hasLoadUITexts)
        {
            abyssHeroChanged = false;
            for (int i = 1; i <= heroList.Count; i++)
            {
                heroList[i - 1].GetComponent<HeroBar>().LoadTextsAndPics();
            }
        }
    }

    private void UpdateAbyssChoosedHeroInfo()
    {
        // Clamping first ensures the restrict text and the confirm button never show a level
        // outside 1 to the hero's level.
        AdjustRestrictLevel();
        int lv = GameSlot.CurrentChoosedAbyssHeroLv;
        string name = GameSlot.CurrentChoosedAbyssHeroName;
        // Every "n" in the lv_active_string sentence becomes the hero's level, and then the name
        // is appended.
        heroNameText.text = SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", lv.ToString()) + name;

        maxLvText.text = GameSlot.CurrentVersionMaxHeroLv.ToString();
        jobText.text = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].job;
        descText.text = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].desc;

        int evadeRate = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].evadeRate;
        float atkDelta = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].atkDelta;
        // The "$n" and "$d" placeholders become the hero's evade rate and attack delta.
        attributesText.text = SentenceBank.pack.sentences["abyss_choosed_hero_attribute_info"].ToString().Replace("$n", evadeRate.ToString()).Replace("$d", atkDelta.ToString());
        
        isRestrictText.text = IsRestrictLevel ? SentenceBank.pack.sentences["yes"].ToString() : SentenceBank.pack.sentences["no"].ToString();
        // With restriction on, the confirm button shows restrictLevel and the restrict row is
        // visible. With it off, the button shows the hero's own level and the row is hidden at
        // zero scale.
        if (IsRestrictLevel)
        {
            restrictLvPanel.transform.localScale = Vector3.one;
            restrictLvText.text = restrictLevel.ToString();
            confirmBtnStrText.text = SentenceBank.pack.sentences["use_this_abyss_hero_start_lv"].ToString().Replace("$n", restrictLevel.ToString());
        }
        else
        {
            restrictLvPanel.transform.localScale = Vector3.zero;
            confirmBtnStrText.text = SentenceBank.pack.sentences["use_this_abyss_hero_start_lv"].ToString().Replace("$n", lv.ToString());
        }

        initWeaponTypeStrText.text = InitWeaponName;
    }

    public void RememberLastPosition()
    {
        // Stores the scrollbar value in a static field so it outlives this component instance.
        heroListLastScrollPosition = heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value;
    }

    IEnumerator ChoosedHeroInAbyssCR()
    {
        heroChoosedPanel.transform.localScale = Vector3.zero;
        // Each frame closes min(1, 15*dt) of the remaining gap, which at 60 fps is about a
        // quarter. After 0.6 s, about 36 frames, less than 0.01% remains, and the line after the
        // loop snaps the scale to exactly one.
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            heroChoosedPanel.transform.localScale = Vector3.Lerp(heroChoosedPanel.transform.localScale, Vector3.one, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        heroChoosedPanel.transform.localScale = Vector3.one;
    }

    public void CloseHeroChoosed()
    {
        // The state returns to abyss_choose at once, so Update resumes list refreshes while the
        // panel is still shrinking.
        GameStatus.CurrentSceneState = SceneState.abyss_choose;
        StopCoroutine("ChoosedHeroInAbyssCR");
        StopCoroutine("CloseHeroChoosedInAbyssCR");
        StartCoroutine("CloseHeroChoosedInAbyssCR");
    }

    IEnumerator CloseHeroChoosedInAbyssCR()
    {
        heroChoosedPanel.transform.localScale = Vector3.one;
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            heroChoosedPanel.transform.localScale = Vector3.Lerp(heroChoosedPanel.transform.localScale, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        heroChoosedPanel.transform.localScale = Vector3.zero;
    }

    public void AddRestrictLevel(int delta)
    {
        // delta may be negative, and the resulting sum is clamped inside
        // UpdateAbyssChoosedHeroInfo through AdjustRestrictLevel.
        restrictLevel += delta;
        UpdateAbyssChoosedHeroInfo();
    }

    private void AdjustRestrictLevel()
    {
        // Example: 0 becomes 1, and with a level-40 hero, 45 becomes 40.
        if (restrictLevel < 1)
        {
            restrictLevel = 1;
        }
        else if (restrictLevel > GameSlot.CurrentChoosedAbyssHeroLv)
        {
            restrictLevel = GameSlot.CurrentChoosedAbyssHeroLv;
        }
    }

    public void SwitchLevelRestrict()
    {
        IsRestrictLevel = !IsRestrictLevel;
        UpdateAbyssChoosedHeroInfo();
    }

    public void UpgradeHeroLvMax()
    {
        // Does nothing while a message box is showing, so repeated presses cannot queue several
        // upgrade boxes.
        if (COMsgbox.IsMsgBoxOn)
        {
            return;
        }

        int currentMaxLv = GameSlot.CurrentVersionMaxHeroLv;

        // At or above 300 only a notice box is queued.
        if (currentMaxLv >= 300)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["abyss_hero_max_lv_has_max"].ToString(), SystemFunctionType.none, false));
        }
        else
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so the first upgrade is number 1 and
            // costs 10 coins.
            int upgradeTime = PlayerPrefs.GetInt("abyss_hero_lv_max_upgrade") + 1;
            int needCoin = UpgradeHeroLevelNeedPositiveCoin(upgradeTime);
            // Both branches only queue a message box, so this method changes neither coins nor the
            // level itself.
            if (COOtherFunction.GetPositiveCoin < needCoin)
            {
                // The shortfall box shows the next cap, the cost and the current coin count, and
                // its yes button carries positive_open_panel.
                int nextLv = currentMaxLv + 5;

                string desc = SentenceBank.pack.sentences["abyss_hero_max_lv_upgrade_wrong_desc"].ToString().Replace("$n", nextLv.ToString()).Replace("$m1", needCoin.ToString()).Replace("$m2", COOtherFunction.GetPositiveCoin.ToString());

                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_hero_max_lv_upgrade_wrong_title"].ToString(), SentenceBank.pack.sentences["abyss_hero_max_lv_upgrade_wrong_yes"].ToString(), SystemFunctionType.positive_open_panel, SentenceBank.pack.sentences["abyss_hero_max_lv_upgrade_wrong_no"].ToString(), SystemFunctionType.none) { text = desc });
            }
            else
            {
                int nextLv = currentMaxLv + 5;

                string desc = SentenceBank.pack.sentences["abyss_hero_max_lv_upgrade_desc"].ToString().Replace("$n", nextLv.ToString()).Replace("$m1", needCoin.ToString()).Replace("$m2", COOtherFunction.GetPositiveCoin.ToString());

                // The confirm button carries positive_cost_to_upgrade_hero_max_lv with the cost
                // negated as its one argument.
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_hero_max_lv_upgrade_title"].ToString(), desc, new SystemOrderFunctionUnit(SystemFunctionType.positive_cost_to_upgrade_hero_max_lv, new int[1] { needCoin * (-1) }), false));
            }
        }
    }

    public static int UpgradeHeroLevelNeedPositiveCoin(int upgradeLv)
    {
        // The cost grows by 5 per upgrade: upgrade 1 costs 10, upgrade 2 costs 15 and upgrade 3
        // costs 20.
        return 5 + 5 * upgradeLv;
    }

    public void OpenRankingListHelp()
    {
        // Opening acts only from the ranking list, and closing only from the help state, so a
        // repeated press does not restart an animation.
        if(GameStatus.CurrentSceneState == SceneState.abyss_ranking_list)
        {
            UpdateRankingListHelpDisplay();
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list_help;
            StopCoroutine("OpenRankingListHelpCR");
            StopCoroutine("CloseRankingListHelpCR");
            StartCoroutine("OpenRankingListHelpCR");
        }
    }

    IEnumerator OpenRankingListHelpCR()
    {
        // Opening slides the panel in from x = -540 at full scale, while closing slides it out to
        // x = +540 and then zeroes its scale. The panel therefore always crosses the screen left
        // to right.
        rankingListHelpPanel.transform.localPosition = new Vector3(-540, 0, 0);        
        rankingListHelpPanel.transform.localScale = Vector3.one;
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            rankingListHelpPanel.transform.localPosition = Vector3.Lerp(rankingListHelpPanel.transform.localPosition, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        rankingListHelpPanel.transform.localPosition = Vector3.zero;
    }

    public void CloseRankingListHelp()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_help)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
            StopCoroutine("OpenRankingListHelpCR");
            StopCoroutine("CloseRankingListHelpCR");
            StartCoroutine("CloseRankingListHelpCR");
        }
    }

    IEnumerator CloseRankingListHelpCR()
    {
        rankingListHelpPanel.transform.localPosition = Vector3.zero;

        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            rankingListHelpPanel.transform.localPosition = Vector3.Lerp(rankingListHelpPanel.transform.localPosition, new Vector3(540, 0, 0), Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        rankingListHelpPanel.transform.localPosition = new Vector3(540, 0, 0);
        rankingListHelpPanel.transform.localScale = Vector3.zero;
    }

    private void UpdateRankingListHelpDisplay()
    {
        rankingListHelp_helpTitleStrText.text = SentenceBank.pack.sentences["abyss_ranking_list_help_title"].ToString();
        rankingListHelp_helpDescStrText.text = SentenceBank.pack.sentences["abyss_ranking_list_help_desc"].ToString();

        // The secret button is visible only once GameSlot.HasReached50WithLv1 is true. Otherwise a
        // hint sentence is shown in place of the display sentence.
        if (GameSlot.HasReached50WithLv1)
        {
            rankingListHelp_secretHintStrText.text = SentenceBank.pack.sentences["abyss_ranking_list_help_secret_display"].ToString();
            rankingListHelp_secretBtn.transform.localScale = Vector3.one;
        }
        else
        {
            rankingListHelp_secretHintStrText.text = SentenceBank.pack.sentences["abyss_ranking_list_help_secret_hint"].ToString();
            rankingListHelp_secretBtn.transform.localScale = Vector3.zero;
        }
    }

    public void JumpToSecreteQQGroup()
    {
        // Stores MyMathf.StdDay() under abyss_added_secret_group before opening the link.
        PlayerPrefs.SetInt("abyss_added_secret_group", MyMathf.StdDay());
        MyLinks.OpenSecretQQGroup();
    }

    public void ChangeInitWeaponType(int delta)
    {
        // Wraps within 1 to 3 for steps of one: 3 + 1 gives 1, and 1 - 1 gives 3.
        initWeaponType += delta;
        if(initWeaponType > 3)
        {
            initWeaponType = 1;
        }
        else if(initWeaponType < 1)
        {
            initWeaponType = 3;
        }
        initWeaponTypeStrText.text = InitWeaponName;
    }

    public string InitWeaponName
    {
        get
        {
            // Weapon types 1, 2 and 3 map to item entries 20, 21 and 22.
            return MapDataLib.mdItemLib.item[initWeaponType + 19].name;
        }
    }
}
