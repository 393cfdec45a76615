/*
 * Runs the startup load as a chain in which each step starts the next only when it succeeds. Start
 * detects the build variant from the product name, initialises slot data and activates the preload
 * objects one per frame. Next come the language pack, the map XML and the story text, and then the
 * three texture-loader prefabs are spawned. Update polls until every loader reports complete, then
 * loads the saved slots and hides the loading canvas. Any failure along the way switches the scene
 * to loadingFailed and stops the chain. The percentage shown is the sum of a data counter and a
 * picture counter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LoadManager : MonoBehaviour{
    public static int heroCount = 0;
    public static int heroPanelCount = 0;
    public static int itemCount = 0;
    /// <summary>
    /// The two counters add up to the displayed percent. Pictures start at 55 and gain 15 during
    /// preload, reaching 70. Data goes from 10 up to at most 28 while the story loads. LoadSlots
    /// then fixes them at 70 and 30, which gives 100.
    /// </summary>
    public static float totalDataLoadingProgress = 0;
    public static float totalPicsLoadingProgress = 55;
    public static float totalLoadingProgress{
        get{return totalDataLoadingProgress + totalPicsLoadingProgress;}
    }
    public static bool isAllHeroOpenCheatOn = false;
    /// <summary>
    /// True when either the cheat flag or the inner-version flag is set.
    /// </summary>
    public static bool IsAllHeroOpen{
        get{
            if(isAllHeroOpenCheatOn || isInnerVersion){
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Per-instance guard so that the abyss bar list is initialised only once.
    /// </summary>
    private bool hasLoadUITexts = false;
    public static bool isInnerVersion = false;
    public static bool isFisherVersion = false;
    public static bool isInEditor = false;

    [SerializeField] 
    private List<GameObject> preloadStep2List = new List<GameObject>();
    [SerializeField]
    private GameObject abyssChooseListPanel;
    [SerializeField] 
    private GameObject innerVersionStr;
    [SerializeField] 
    private GameObject contestVersionStr;
    [SerializeField] 
    private GameObject loaderHerosPrefab;
    [SerializeField] 
    private GameObject loaderHeroPanelsPrefab;
    [SerializeField] 
    private GameObject loaderItemsPrefab;
    private GameObject loaderHeros;
    private GameObject loaderHeroPanels;
    private GameObject loaderItems;
    private LoaderHeros loaderHerosStatus;
    private LoaderHeroPanels loaderHeroPanelsStatus;
    private LoaderItems loaderItemsStatus;
    /// <summary>
    /// Set only after all three loader status references are assigned, so the completion check
    /// never reads an unassigned reference.
    /// </summary>
    private bool waitForLoader;
    [SerializeField] 
    private GameObject loadingCanvas;
    [SerializeField] 
    private GameObject loadingPctStr;
    private UnityEngine.UI.Text loadingPctStrText;
    [SerializeField] 
    private GameObject fisherVersionStr;

    void Start(){
        Debug.Log("companyName = " + Application.companyName);
        Debug.Log("installerName = " + Application.installerName);
        Debug.Log("productName = " + Application.productName);
        // An exact product-name match turns on the fisher edition flag and shows its label.
        if(Application.productName == "我是包鱼人节特别版"){
            isFisherVersion = true;
            fisherVersionStr.SetActive(true);
        }
        Debug.Log("========================================");
        Debug.Log(SystemFunctionType.clearSlot);
        Debug.Log(GameStatus.GetSystemFunctionTypeByStr("clearSlot"));
        // The canvas's scale doubles as its visibility. It is 1 while loading, LoadSlots sets it
        // to 0, and Update tests scale x to decide whether to refresh the percent text.
        loadingCanvas.transform.localScale = new Vector3(1, 1, 1);
        loadingPctStrText = loadingPctStr.GetComponent<UnityEngine.UI.Text>();
        // The inner-version check is ordered. A product name containing the marker sets the flag
        // and shows the label. Failing that, a label already active in the scene still sets the
        // flag. Otherwise the flag is cleared.
        if(Application.productName.Contains("内测") == true){
            isInnerVersion = true;
            innerVersionStr.SetActive(true);
        }else if(innerVersionStr.activeSelf == true){
            isInnerVersion = true;
        }else{
            isInnerVersion = false;
        }
        // The contest marker only shows a label; no flag is set.
        if(Application.productName.Contains("赛") == true){
            contestVersionStr.SetActive(true);
        }
        // Slot data is initialised before any loading starts.
        GameSlot.InitData();
        StartPreloadStep2();
    }

    /// <summary>
    /// Left-pads id with zeros to the given width. For example, (7, 3) gives "007.png" and (42, 2)
    /// gives "42.png". Ids wider than the width are not cut, so (123, 2) gives "123.png". Any
    /// length other than 1, 2 or 3 gives "0.png".
    /// </summary>
    public static string GetPngName(int id, int length){
        if(length == 1){
            return "" + id + ".png";
        }else if(length == 2){
            if(id < 10){
                return "0" + id + ".png";
            }else{
                return "" + id + ".png";
            }
        }else if(length == 3){
            if(id < 10){
                return "00" + id + ".png";
            }else if(id < 100){
                return "0" + id + ".png";
            }else{
                return "" + id + ".png";
            }
        }else{
            return "0.png";
        }
    }

    /// <summary>
    /// The width comes from the digit count of max. For example, max 50 means two digits, so id 5
    /// gives "05.png", and max 500 with id 5 gives "005.png". A max of 1000 or more gives "0.png".
    /// </summary>
    public static string GetPngNameUnderMaxCount(int id, int max){
        if(max < 10){
            return "" + id + ".png";
        }else if(max < 100){
            if(id < 10){
                return "0" + id + ".png";
            }else{
                return "" + id + ".png";
            }
        }else if(max < 1000){
            if(id < 10){
                return "00" + id + ".png";
            }else if(id < 100){
                return "0" + id + ".png";
            }else{
                return "" + id + ".png";
            }
        }else{
            return "0.png";
        }
    }

    /// <summary>
    /// Keeps the user id in PlayerPrefs so that it stays the same across launches. A new id is a
    /// 14-digit local timestamp followed by three random digits, each 0 to 9 because the integer
    /// Random.Range excludes 10, which makes 17 characters.
    /// </summary>
    private void SetUserByTapDB(){
        if (PlayerPrefs.HasKey("userIdTapDB"))
        {
            GameSlot.userId = PlayerPrefs.GetString("userIdTapDB");
        }
        else
        {
            //4位年，2位月，2位日，2位时，2位分，2位秒，3位随机
            GameSlot.userId = System.DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(0, 10) + UnityEngine.Random.Range(0, 10) + UnityEngine.Random.Range(0, 10);
            PlayerPrefs.SetString("userIdTapDB", GameSlot.userId);
        }

        // The user is registered with TapDB on every launch, whether the id was stored or newly
        // made.
        TapDB.setUser(GameSlot.userId);

        //检查网络是否通畅
        if (Application.internetReachability == NetworkReachability.NotReachable){
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),SentenceBank.pack.sentences["net_not_link"].ToString(),SystemFunctionType.none,false));
        }
    }

    void Update(){
        // The flag is cleared before LoadSlots runs, so slots load exactly once.
        if(waitForLoader == true && LoadOutsideTexHasComplete){
            waitForLoader = false;
            LoadSlots();
        }
        // LoadSlots sets hasLoadMapData just above, so the abyss bar list is initialised in that
        // same Update call.
        if(hasLoadUITexts == false){
            if(GameStatus.hasLoadMapData == true){
                hasLoadUITexts = true;
                abyssChooseListPanel.GetComponent<COAbyss>().InitBarList();
            }
        }
        // The text is refreshed only while the canvas is visible, which stops once LoadSlots sets
        // its scale to 0.
        if(loadingCanvas.transform.localScale.x > 0.1f){
            loadingPctStrText.text = Mathf.RoundToInt(totalLoadingProgress) + "%";
        }
    }

    public bool LoadOutsideTexHasComplete{
        get{
            if(loaderHerosStatus.hasComplete == true && loaderHeroPanelsStatus.hasComplete == true && loaderItemsStatus.hasComplete == true){
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Stopping by name before starting leaves at most one copy of this coroutine running; the same
    /// pattern is used for every loading stage.
    /// </summary>
    private void StartPreloadStep2(){
        StopCoroutine("StartPreloadStep2CR");
        StartCoroutine("StartPreloadStep2CR");
    }

    private IEnumerator StartPreloadStep2CR(){
        // Activates one object per frame and spreads 15 points evenly over the list, so three
        // objects add 5 each. An empty list adds nothing and goes straight to StartLoad.
        for (int i = 1; i <= preloadStep2List.Count; i++){
            preloadStep2List[i - 1].SetActive(true);
            totalPicsLoadingProgress += 15.0f / preloadStep2List.Count;
            yield return null;
        }
        StartLoad();
    }

    private void StartLoad(){
        StopCoroutine("LoadLanguagePack");
        StartCoroutine("LoadLanguagePack");
    }

    private void StartLoadMap(){
        StopCoroutine("LoadMapData");
        StartCoroutine("LoadMapData");
    }

    private void StartLoadStory(){
        // Data progress jumps to 10. The animation timer and completion flag are reset before the
        // animation coroutine starts, so it runs from 0.
        totalDataLoadingProgress = 10;
        StopCoroutine("LoadStory");
        StartCoroutine("LoadStory");
        loadStoryProgressTime = 0;
        loadStoryProgressComplete = false;
        StopCoroutine("LoadStoryProgress");
        StartCoroutine("LoadStoryProgress");
    }

    private void StartGeneratePics()
    {
        LoadAndMakeTex();
    }

    private IEnumerator LoadLanguagePack()
    {
        string url = "";
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows){
            url = @"file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType.ToString() + "_pack.txt";
        }else if (Application.platform == RuntimePlatform.Android){
            url = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType.ToString() + "_pack.txt";
        }
        WWW www = new WWW(url);
        yield return www;
        // A download without an error is handed to SentenceBank. An errorId of 0 means the parse
        // succeeded, and only then does the chain move on to the map.
        if ((www != null) && (string.IsNullOrEmpty(www.error))){
            SentenceBank.LoadData(www.text);
            if (SentenceBank.errorId == 0){
                print("language pack 1st success");
                GameStatus.hasLoadLanguage = true;
                StartLoadMap();
            }else{
                print("analyze language pack failed");
                TextBullet.printErrorInfoBullet("analyze language pack failed");
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }else{
            print("load language pack outside failed");
            TextBullet.printErrorInfoBullet("load language pack outside failed");
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }
    }

    //数据加载1：地图数据
    private IEnumerator LoadMapData(){
        string url = "";
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            url = @"file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType.ToString() + "_mapdata.xml";
        }else if (Application.platform == RuntimePlatform.Android){
            url = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType.ToString() + "_mapdata.xml";
        }
        WWW www = new WWW(url);
        yield return www;
        if ((www != null) && (string.IsNullOrEmpty(www.error))){
            string mapDataStr = www.text;
            // The map text is parsed as is first. On an XmlException it is retried once without
            // its first character, and a second XmlException fails the load.
            try{
                MapDataLib.Load(mapDataStr);
                print("map 1st success");
                // The parser can also report content errors through errorId without throwing, and
                // these also stop the chain.
                if (MapDataLib.errorId > 0){
                    TextBullet.printErrorInfoBullet("map xml error");
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                }else{
                    StartLoadStory();
                }
            }catch (XmlException ex) {
                print(ex.Message);
                try{
                    MapDataLib.Load(mapDataStr.Remove(0, 1));
                    print("map 2nd success");
                    if (MapDataLib.errorId > 0){
                        TextBullet.printErrorInfoBullet("map xml error");
                        GameStatus.CurrentSceneState = SceneState.loadingFailed;
                    }else{
                        StartLoadStory();
                    }
                }catch (XmlException e) {
                    print(e.Message);
                    TextBullet.printErrorInfoBullet(e.Message);
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                }
            }
        }else{
            print("load map outside failed");
            TextBullet.printErrorInfoBullet("load map outside failed");
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }
    }

    //数据加载2：剧情数据
    private IEnumerator LoadStory(){
        string url = "";
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows){
            url = @"file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType.ToString() + "_story.txt";
        }else if (Application.platform == RuntimePlatform.Android){
            url = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType.ToString() + "_story.txt";
        }
        WWW www = new WWW(url);
        yield return www;
        if ((www != null) && (string.IsNullOrEmpty(www.error))){
            string storyStr = www.text;
            // This catch takes any exception, not just XML ones, and marks the load as failed.
            try{
                MapStory.Load(storyStr);
                if (MapStory.errorId > 0){
                    TextBullet.printErrorInfoBullet("story txt error");
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                }else{
                    // Setting the flag ends the progress animation loop before the chain moves on
                    // to the textures.
                    loadStoryProgressComplete = true;
                    StartGeneratePics();
                }
            }catch{
                TextBullet.printErrorInfoBullet("story load error");
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }else{
            TextBullet.printErrorInfoBullet("load story outside failed");
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }
    }

    /// <summary>
    /// Animation state for the story stage, reset by StartLoadStory.
    /// </summary>
    public float loadStoryProgressTime;
    public bool loadStoryProgressComplete;

    private IEnumerator LoadStoryProgress(){
        while(loadStoryProgressComplete == false){
            loadStoryProgressTime += Time.deltaTime;
            // Data progress climbs by 5 per second from 10 and is capped at 28. After 2 s it shows
            // 20, and from 3.6 s on it stays at 28 until the story finishes.
            totalDataLoadingProgress = Mathf.Min(28, 10 + loadStoryProgressTime * 5);
            yield return 0;
        }
    }

    private void LoadSlots(){
        // The map-data flag is raised only here, after the textures, and progress is fixed at 70 +
        // 30 = 100.
        GameStatus.hasLoadMapData = true;
        totalPicsLoadingProgress = 70;
        totalDataLoadingProgress = 30;
        // The global slot loads before analytics starts and before the user id is set.
        GameSlot.LoadGlobalSlot();
        TapDB.onStart("YOUR_TAPDB_APP_ID", "TAPTAP", Application.version);
        SetUserByTapDB();
        loadingCanvas.transform.localScale = new Vector3(0, 0, 0);
    }

    private void LoadAndMakeTex(){
        // The loaders are parented under this object. Their Start runs on a later frame, not
        // during Instantiate, so Update keeps polling until each one sets hasComplete. The item
        // loader reads the map item list, which is already loaded by this point in the chain.
        loaderHeros = Instantiate(loaderHerosPrefab, transform);
        loaderHerosStatus = loaderHeros.GetComponent<LoaderHeros>();
        loaderHeroPanels = Instantiate(loaderHeroPanelsPrefab, transform);
        loaderHeroPanelsStatus = loaderHeroPanels.GetComponent<LoaderHeroPanels>();
        loaderItems = Instantiate(loaderItemsPrefab, transform);
        loaderItemsStatus = loaderItems.GetComponent<LoaderItems>();
        waitForLoader = true;
    }
}
