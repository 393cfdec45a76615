/*
 * Shows one abyss hero's entry in the hero selection list and handles picking it. Start caches the
 * Image and Text components, so it must run before LoadTextsAndPics or any AddHero* call, all of
 * which write to those caches. LoadTextsAndPics fills the bar from the hero table row at id - 1
 * and from save data in GameSlot and PlayerPrefs. While a hero is still locked but its unlock
 * condition is met, Update cycles the lock icon's color. ChooseHero either starts the confirmation
 * at once, unlocks the hero first by writing the PlayerPrefs key "abyss_hero_unlock_" + id, or
 * shows a message; StartConfirm hands the choice to COAbyss through static fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroBar : MonoBehaviour {
    /// <summary>
    /// 1-based hero number: every table and save list lookup here uses id - 1.
    /// </summary>
    public int id;
    public GameObject barBackPic;
    public GameObject heroPic;
    public GameObject heroName;
    public GameObject job;
    public GameObject lv;
    public GameObject desc;
    public GameObject lockIcon;
    public GameObject expBar;
    public GameObject lockDesc;
    public Image barBackPicImage;
    public Image heroPicImage;
    /// <summary>
    /// Only assigned in Start, so the color pulse in Update needs Start to have run.
    /// </summary>
    Image lockIconImage;
    public Text heroNameText;
    public Text jobText;
    public Text lvText;
    public Text descText;
    public Text lockDescText;

    /// <summary>
    /// Holds the position and size editors; Start shows it only when edit mode is on.
    /// </summary>
    public GameObject editArea;
    public GameObject settingX;
    public GameObject settingY;
    public GameObject settingWidth;
    public GameObject settingHeight;
    /// <summary>
    /// Show the current chooseUIRect fields next to the editors; LoadTextsAndPics and the AddHero*
    /// methods keep them in step.
    /// </summary>
    Text settingXText;
    Text settingYText;
    Text settingWidthText;
    Text settingHeightText;
    void Start()
    {
        barBackPicImage = barBackPic.GetComponent<Image>();
        heroPicImage = heroPic.GetComponent<Image>();
        lockIconImage = lockIcon.GetComponent<Image>();
        heroNameText = heroName.GetComponent<Text>();
        jobText = job.GetComponent<Text>();
        lvText = lv.GetComponent<Text>();
        descText = desc.GetComponent<Text>();
        lockDescText = lockDesc.GetComponent<Text>();


        // Edit mode is read once here; switching it later does not show or hide editArea.
        if (COPanelList.isEditModeOn) {
            editArea.transform.localScale = Vector3.one;
        }
        else {
            editArea.transform.localScale = Vector3.zero;
        }

        settingXText = settingX.GetComponent<Text>();
        settingYText = settingY.GetComponent<Text>();
        settingWidthText = settingWidth.GetComponent<Text>();
        settingHeightText = settingHeight.GetComponent<Text>();
    }
    /// <summary>
    /// Rect is a struct, so the read gives a copy; the shifted copy moves the portrait, updates the
    /// label and must be written back for the change to reach the hero table. Example: x 10 with
    /// delta -5 gives 5.
    /// </summary>
    public void AddHeroX(int delta) {
        Rect tempChooseUIRect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        tempChooseUIRect = new Rect(tempChooseUIRect.x + delta, tempChooseUIRect.y, tempChooseUIRect.width, tempChooseUIRect.height);
        heroPic.transform.localPosition = new Vector3(tempChooseUIRect.x, tempChooseUIRect.y, 0);
        settingXText.text = tempChooseUIRect.x.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = tempChooseUIRect;
    }
    /// <summary>
    /// Same as AddHeroX, but shifts y and leaves x and the size alone.
    /// </summary>
    public void AddHeroY(int delta) {
        Rect tempChooseUIRect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        tempChooseUIRect = new Rect(tempChooseUIRect.x, tempChooseUIRect.y + delta, tempChooseUIRect.width, tempChooseUIRect.height);
        heroPic.transform.localPosition = new Vector3(tempChooseUIRect.x, tempChooseUIRect.y, 0);
        settingYText.text = tempChooseUIRect.y.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = tempChooseUIRect;
    }
    /// <summary>
    /// Width changes the portrait's sizeDelta rather than its position; the height is passed
    /// through unchanged.
    /// </summary>
    public void AddHeroWidth(int delta) {
        Rect tempChooseUIRect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        tempChooseUIRect = new Rect(tempChooseUIRect.x, tempChooseUIRect.y, tempChooseUIRect.width + delta, tempChooseUIRect.height);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(tempChooseUIRect.width, tempChooseUIRect.height);
        settingWidthText.text = tempChooseUIRect.width.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = tempChooseUIRect;
    }
    /// <summary>
    /// Same as AddHeroWidth, but for the height.
    /// </summary>
    public void AddHeroHeight(int delta) {
        Rect tempChooseUIRect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        tempChooseUIRect = new Rect(tempChooseUIRect.x, tempChooseUIRect.y, tempChooseUIRect.width, tempChooseUIRect.height + delta);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(tempChooseUIRect.width, tempChooseUIRect.height);
        settingHeightText.text = tempChooseUIRect.height.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = tempChooseUIRect;
    }
    void Update()
    {
        CheckToUnlockShining();
    }
    /// <summary>
    /// Flashes only while the hero has no unlock key and IsReachUnlock holds. In test mode only ids
    /// in openAbyssHeroList flash, and the others keep their color. Each channel is cos(8t +
    /// offset) with offsets of 0, 8 and 16 radians, so the colors repeat about every 0.79 seconds.
    /// </summary>
    void CheckToUnlockShining() {
        if (!PlayerPrefs.HasKey("abyss_hero_unlock_" + id) && IsReachUnlock != false) {
            if (MapDataLib.mdTestSetting.isTestMode && MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id)) {
                lockIconImage.color = new Color(Mathf.Cos(Time.time * 8), Mathf.Cos(Time.time * 8 + 8), Mathf.Cos(Time.time * 8 + 16), 1);
            }
            else {
                if (!MapDataLib.mdTestSetting.isTestMode) {
                    lockIconImage.color = new Color(Mathf.Cos(Time.time * 8), Mathf.Cos(Time.time * 8 + 8), Mathf.Cos(Time.time * 8 + 16), 1);
                }
            }
        }
    }
    /// <summary>
    /// panelType is 1-based into abyssHeroPanel, and both sprites are cut from the whole texture
    /// with a centered pivot.
    /// </summary>
    public void LoadTextsAndPics() {
        int tempPanelType = MapDataLib.abyss.abyssHeroList[id - 1].panelType;
        barBackPicImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPanel[tempPanelType - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPanel[tempPanelType - 1].width, MapDataAbyss.abyssHeroPanel[tempPanelType - 1].height), new Vector2(0.5f, 0.5f));
        heroPicImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));
        // Applies the stored chooseUIRect to the portrait and mirrors its four values in the edit
        // labels.
        Rect tempChooseUIRect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        heroPic.transform.localPosition = new Vector3(tempChooseUIRect.x, tempChooseUIRect.y, 0);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(tempChooseUIRect.width, tempChooseUIRect.height);
        settingXText.text = tempChooseUIRect.x.ToString();
        settingYText.text = tempChooseUIRect.y.ToString();
        settingWidthText.text = tempChooseUIRect.width.ToString();
        settingHeightText.text = tempChooseUIRect.height.ToString();
        heroNameText.text = MapDataLib.abyss.abyssHeroList[id - 1].name;
        jobText.text = MapDataLib.abyss.abyssHeroList[id - 1].job;
        // In test mode, heroes missing from openAbyssHeroList show a fixed lock text instead of
        // their unlock condition.
        if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id)) {
            lockDescText.text = SentenceBank.pack.sentences["abyss_hero_lock_in_test_mode"].ToString();
        }
        else {
            lockDescText.text = SentenceBank.pack.sentences["abyss_unlock_case"].ToString() + MapDataLib.abyss.abyssHeroList[id - 1].UnlockCaseDesc(IsReachUnlock);
        }
        // A saved level above 0 wins; otherwise the hero's startLv is shown. Example: saved 0 with
        // startLv 3 shows 3.
        int tempLv = 0;
        if (GameSlot.abyssHeroLvList[id - 1] > 0) {
            tempLv = GameSlot.abyssHeroLvList[id - 1];
        }
        else {
            tempLv = MapDataLib.abyss.abyssHeroList[id - 1].startLv;
        }
        // string.Replace swaps every letter "n" in the sentence for the level number.
        lvText.text = SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", tempLv.ToString());
        descText.text = MapDataLib.abyss.abyssHeroList[id - 1].desc;
        if (PlayerPrefs.HasKey("abyss_hero_unlock_" + id)) {
            lockIcon.transform.localScale = Vector3.zero;
        }
        else {
            lockIcon.transform.localScale = Vector3.one;
        }
        // The exp bar uses only the saved level, so a hero never levelled shows no bar even though
        // its text shows startLv. Example: exp 30 of 120 needed gives a width scale of 0.25.
        int tempLevel = GameSlot.abyssHeroLvList[id - 1];
        if (tempLevel > 0) {
            int tempExpMaxValue = MapDataLib.mdItemLib.GetExpNeedByLv(tempLevel);
            expBar.transform.localScale = new Vector3((GameSlot.abyssHeroExpList[id - 1] * 1.0f) / tempExpMaxValue, 1, 1);
        }
        else {
            expBar.transform.localScale = Vector3.zero;
        }
        // Runs last, so it hides the lock icon even when the unlock key is missing.
        if (LoadManager.isFisherVersion == true) {
            lockIcon.transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Returns early in edit mode, outside the abyss_choose scene, or for a test-mode hero that is
    /// not opened. Otherwise it marks the list scroll position to be remembered before choosing a
    /// branch.
    /// </summary>
    public void ChooseHero() {
        if (COPanelList.isEditModeOn == true) {
            return;
        }
        if (GameStatus.CurrentSceneState != SceneState.abyss_choose) {
            return;
        }
        if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id)) {
            return;
        }
        COAbyss.toRemember_heroListLastScrollPosition = true;
        if (PlayerPrefs.HasKey("abyss_hero_unlock_" + id)) {
            StartConfirm();
        }
        else {
            // When every hero is open, confirmation starts without writing the unlock key, so the
            // hero stays locked in save data.
            if (LoadManager.IsAllHeroOpen == true) {
                StartConfirm();
            }
            else {
                // The survey case is checked directly against GameSlot; if unmet, it opens a
                // message box whose action is StartSurvey.
                if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.completeSurvey) {
                    if (GameSlot.HasCompleteSurvey == true) {
                        UnlockRoleAndStartConfirm();
                    }
                    else {
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_survey_need_title"].ToString(), SentenceBank.pack.sentences["abyss_survey_need_desc"].ToString(), SystemFunctionType.StartSurvey, false));
                    }
                }
                else {
                    if (IsReachUnlock != false) {
                        UnlockRoleAndStartConfirm();
                    }
                    else {
                        // An unmet coin purchase queues positive_open_panel; any other unmet case
                        // shows a message box titled "404".
                        if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.hasBoughtByCoin) {
                            GameSlot.systemOrderFunctionList.Add(new SystemOrderFunctionUnit(SystemFunctionType.positive_open_panel));
                        }
                        else {
                            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["abyss_not_reach_unlock_case"].ToString(), SystemFunctionType.none, false));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Compares save progress with unlockCaseValue for the hero's unlockCaseType. Playing times are
    /// divided by 3600 first, so a value of 2 needs a total of at least 7200. Type "no" is always
    /// reached, and any type not listed here never is.
    /// </summary>
    bool IsReachUnlock {
        get {
            if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.completeSurvey) {
                if (GameSlot.HasCompleteSurvey) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.abyssRecordStage) {
                if (GameSlot.AbyssBestStage >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.abyssTime) {
                if (GameSlot.totalAbyssPlayingTime / 3600f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.beatTheMonsterTimes) {
                if (GameSlot.abyssHeroBeatCountList[id - 1] >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.bigEndingGot) {
                if (GameSlot.BigEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.eggEndingGot) {
                if (GameSlot.EggEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.gameCompletePct) {
                // CompletePctInt10000 is divided by 100, so 5000 becomes 50 and meets a value of
                // 50.
                if (GameSlot.CompletePctInt10000 / 100f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.normalEndingGot) {
                if (GameSlot.NormalEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.totalPlayTime) {
                if (GameSlot.totalPlayingTime / 3600f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.hasBoughtByCoin) {
                // Needs the stored positive_coin count to be at least the price. A missing key
                // gives false, and an exception from GetInt is caught and also gives false.
                if (PlayerPrefs.HasKey("positive_coin")) {
                    try {
                        if (PlayerPrefs.GetInt("positive_coin") >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue) {
                            return true;
                        }
                        else {
                            return false;
                        }
                    }
                    catch {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.no) {
                    return true;
                }
                else {
                    return false;
                }
            }
        }
    }
    /// <summary>
    /// Stores the local time as the unlock key's value and sets the saved level to startLv before
    /// confirming.
    /// </summary>
    void UnlockRoleAndStartConfirm() {
        PlayerPrefs.SetString("abyss_hero_unlock_" + id, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
        GameSlot.abyssHeroLvList[id - 1] = MapDataLib.abyss.abyssHeroList[id - 1].startLv;
        // For coin heroes, queues a coin change of minus the price (a price of 50 becomes -50)
        // with type 100, and flags the hero list as changed.
        if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.hasBoughtByCoin) {
            COOtherFunction.readyToAddCoinType = 100;
            COOtherFunction.readyToAddCoinValue = 0 - MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue;
            COAbyss.abyssHeroChanged = true;
        }
        StartConfirm();
        lockIcon.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// Records the chosen hero and picks the strongest of weapons 1 to 3 as the initial weapon;
    /// weaponPowerList needs at least three entries.
    /// </summary>
    void StartConfirm() {
        GameSlot.currentChoosedAbyssHero = id;
        List<float> tempWeaponPower = MapDataLib.abyss.abyssHeroList[id - 1].weaponPowerList;
        int tempMaxStrongerWeapon = 1;
        // The strict > keeps the lower index on ties. Example: powers [2, 5, 5] give weapon 2.
        for (int x = 2; x <= 3; x++) {
            if (tempWeaponPower[x - 1] > tempWeaponPower[tempMaxStrongerWeapon - 1]) {
                tempMaxStrongerWeapon = x;
            }
        }
        COAbyss.initWeaponType = tempMaxStrongerWeapon;
        COAbyss.readyToOpenHeroChoosedPanel = true;
    }
}
