/*
 * Drives screen-space weather effects on a UI canvas: rising hot bubbles, falling snow, wind
 * trails, leaves and stones, rain streaks, drops on the glass and a rising water pool. Update runs
 * the effects only in certain scene states. Each frame UpdateWeatherEffects spawns items for the
 * one active weather, then moves and culls every effect list, so leftover items from a previous
 * weather keep moving until they leave the area. Each effect kind keeps parallel lists that share
 * one index. All loops walk backward with 1-based ids so RemoveAt does not skip entries. The
 * public statics rainPoolLevel, rainPoolTargetLevel, shakeCD and IsToAddWindStone are visible to
 * other classes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COWeather : MonoBehaviour
{
    /// <summary>
    /// Two bubble variants; CreateHotBubble picks index 0 or 1 at random.
    /// </summary>
    [SerializeField]
    GameObject[] hotPrefab = new GameObject[2];
    [SerializeField]
    GameObject snowPrefab;
    /// <summary>
    /// Index 0 is the wind trail, 1 and 2 are leaf variants, and 3 is the stone.
    /// </summary>
    [SerializeField]
    GameObject[] stoneWindPrefab = new GameObject[4];
    /// <summary>
    /// Index 0 is the falling streak and index 1 is the drop stuck on the glass.
    /// </summary>
    [SerializeField]
    GameObject[] rainPrefab = new GameObject[2];
    [SerializeField]
    GameObject rainPool;
    [SerializeField]
    GameObject suckWaterHint;
    [SerializeField]
    GameObject suckWaterCD;
    /// <summary>
    /// Cached in Start; CheckRainPoolLevel writes to it, so Start must run first.
    /// </summary>
    Text suckWaterCDText;
    /// <summary>
    /// 热气最大数量
    /// </summary>
    [SerializeField]
    int hotMaxCount;
    /// <summary>
    /// 雪花最大数量
    /// </summary>
    [SerializeField]
    int snowMaxCount;
    /// <summary>
    /// 风线最大数量
    /// </summary>
    [SerializeField]
    int windTrailCount;
    /// <summary>
    /// 风叶最大数量
    /// </summary>
    [SerializeField]
    int windLeafCount;
    /// <summary>
    /// 风石最大数量
    /// </summary>
    [SerializeField]
    int windStoneCount;
    /// <summary>
    /// Added per second to each trail's local position; stones reuse this speed as well.
    /// </summary>
    [SerializeField]
    Vector3 windTrailSpeed;
    [SerializeField]
    Vector3 windLeafSpeed;
    /// <summary>
    /// Degrees per second added to each leaf's z rotation.
    /// </summary>
    [SerializeField]
    float rotateSpeed;
    /// <summary>
    /// Units per second that the pool sprite scrolls left, multiplied by the boss-stage rate.
    /// </summary>
    [SerializeField]
    int rainPoolWaveMoveSpeed = 100;
    /// <summary>
    /// Units per second that rainPoolLevel moves toward rainPoolTargetLevel.
    /// </summary>
    [SerializeField]
    int rainPoolLevelChangeSpeed = 25;
    [SerializeField]
    int rainMaxCount;
    [SerializeField]
    int rainOnGlassMaxCount;

    /// <summary>
    /// hotEffects and hotEffectsImage share indices; the Image is cached so fading needs no
    /// GetComponent each frame.
    /// </summary>
    List<GameObject> hotEffects = new List<GameObject>();
    List<Image> hotEffectsImage = new List<Image>();

    /// <summary>
    /// These three lists hold each flake with its own velocity and acceleration, at matching
    /// indices.
    /// </summary>
    List<GameObject> snowEffects = new List<GameObject>();
    List<Vector3> snowSpeedVector3 = new List<Vector3>();
    List<Vector3> snowAccVector3 = new List<Vector3>();

    List<GameObject> windTrailEffects = new List<GameObject>();
    List<GameObject> windLeafEffects = new List<GameObject>();
    List<GameObject> windStoneEffects = new List<GameObject>();
    List<int> windStoneId = new List<int>();
    /// <summary>
    /// One-shot request: CreateWindItem fills the stone list once while this is true, then clears
    /// it.
    /// </summary>
    public static bool IsToAddWindStone = false;

    List<GameObject> rainEffects = new List<GameObject>();
    List<Vector3> rainSpeedVector3 = new List<Vector3>();
    List<GameObject> rainOnGlassEffects = new List<GameObject>();
    List<Image> rainOnGlassImage = new List<Image>();
    /// <summary>
    /// Seconds each glass drop has left; it also drives the drop's fade in its last second.
    /// </summary>
    List<float> rainOnGlassCD = new List<float>();

    /// <summary>
    /// Horizontal scroll position of the pool sprite, kept in (-270, 270] by wrapping.
    /// </summary>
    float poolCordX = 270;
    /// <summary>
    /// Current pool height in local units above the bottom edge, eased toward rainPoolTargetLevel
    /// every frame.
    /// </summary>
    public static float rainPoolLevel = 0;
    public static float rainPoolTargetLevel = 0;
    /// <summary>
    /// Read-only here: a value above 0.01 shows the cooldown text under the suck-water hint.
    /// </summary>
    public static float shakeCD = 0;

    /// <summary>
    /// Depth thresholds for LandWaterState and the hint; for example, level 700 gives state 2.
    /// </summary>
    public const int waterShallowLevel = 664;
    public const int waterDeepLevel = 804;

    /// <summary>
    /// Returns 1 below 664, 2 from 664 up to but excluding 804, and 3 at 804 or more.
    /// </summary>
    public static int LandWaterState
    {
        get
        {
            if (rainPoolLevel < waterShallowLevel)
            {
                return 1;
            }
            else if (rainPoolLevel < waterDeepLevel)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        suckWaterCDText = suckWaterCD.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Weather runs only in these playing and shop states; in any other state everything
        // freezes in place and only the hint is hidden.
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel
            || GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell
            || GameStatus.CurrentSceneState == SceneState.playing_story || GameStatus.CurrentSceneState == SceneState.abyss_fight_ui_setting)
        {
            UpdateWeatherEffects();
        }
        else
        {
            suckWaterHint.transform.localScale = Vector3.zero;
        }

    }
    private void UpdateWeatherEffects()
    {
        // The else-if chain means at most one weather spawns per frame, with hot weather first.
        if (GameSlot.IsInHotWeather)
        {
            CreateHotBubble();
        }
        else if (GameSlot.IsInSnowWeather)
        {
            CreateSnowFlake();
        }
        else if (GameSlot.IsInStoneWeather)//风沙
        {
            CreateWindItem();
            CheckClickStone();
        }
        else if (GameSlot.IsInWaterWeather)
        {
            CreateRainDrop();
            CreateRainOnGlass();
        }
        // Movement and culling run for every kind whatever the weather, so old items finish their
        // paths and the pool keeps easing.
        MoveHotBubble();
        CheckHotBubbleRemove();
        MoveSnowFlake();
        CheckSnowFlakeRemove();
        MoveWindItem();
        CheckWindItemRemove();
        MoveRain();
        CheckRainRemove();
        CheckRainPoolLevel();
    }

    private void MoveHotBubble()
    {
        // Bubbles rise at 400 units per second. Once above y = -560 they grow and lose 0.5 alpha
        // per second, so a bubble at full alpha fades out in about 2 seconds.
        for (int i = hotEffects.Count; i >= 1; --i)
        {
            //钟楼游戏中无遮挡物，气泡往上移动
            hotEffects[i - 1].transform.localPosition += new Vector3(0, 400 * Time.deltaTime, 0);
            if (hotEffects[i - 1].transform.localPosition.y > -560)
            {
                //水泡变大
                hotEffects[i - 1].transform.localScale += new Vector3(0.5f * Time.deltaTime, 0.5f * Time.deltaTime, 0);
                //水泡变透明
                hotEffectsImage[i - 1].color = hotEffectsImage[i - 1].color - new Color(0, 0, 0, 0.5f * Time.deltaTime);
            }
        }
    }
    private void CheckHotBubbleRemove()
    {
        for (int i = hotEffects.Count; i >= 1; --i)
        {
            // Removal is keyed on alpha alone; a bubble never leaves by position.
            if (hotEffectsImage[i - 1].color.a <= 0)
            {
                RemoveOneHotEffect(i);
            }
        }
    }
    private void RemoveOneHotEffect(int id)
    {
        Destroy(hotEffects[id - 1]);
        hotEffects[id - 1] = null;
        hotEffects.RemoveAt(id - 1);
        hotEffectsImage.RemoveAt(id - 1);
    }
    private void CreateHotBubble()
    {
        // Unlike the other spawners this uses an if, so at most one bubble is added per frame and
        // the pool fills gradually.
        int max = hotMaxCount;
        //伪重力地图气泡数量更多，且多往上一一段距离再生成
        int extraY = 0;
        // On an abyss boss stage the cap triples and bubbles can start up to 300 units lower, at y
        // from -900 to -560.
        if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//当前是深渊boss战
        {
            max *= 3;
            extraY = 300;
        }
        if (hotEffects.Count < max)
        {
            hotEffects.Add(Instantiate(hotPrefab[Random.Range(0, 2)], transform));
            // The integer Random.Range excludes its max, so x falls in -300..299.
            hotEffects[hotEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(-300, 300), Random.Range(-600 - extraY, -560), 0);
            hotEffectsImage.Add(hotEffects[hotEffects.Count - 1].GetComponent<Image>());
        }
    }
    private void MoveSnowFlake()
    {
        for (int i = snowEffects.Count; i >= 1; --i)
        {
            //对于雪，位置和速度都会变化
            snowEffects[i - 1].transform.localPosition += snowSpeedVector3[i - 1] * Time.deltaTime;
            // Position is advanced with last frame's velocity before the acceleration is applied,
            // so each flake curves further left over time.
            snowSpeedVector3[i - 1] += snowAccVector3[i - 1] * Time.deltaTime;
        }

    }
    private void CheckSnowFlakeRemove()
    {
        for (int i = snowEffects.Count; i >= 1; --i)
        {
            // A flake is dropped once it passes x = -290 or y = -500.
            if (snowEffects[i - 1].transform.localPosition.x < -290 || snowEffects[i - 1].transform.localPosition.y < -500)//小于-500时，飘出游戏区域，删除
            {
                RemoveOneSnowEffect(i);
            }
        }
    }
    private void RemoveOneSnowEffect(int id)
    {
        Destroy(snowEffects[id - 1]);
        snowEffects[id - 1] = null;
        snowEffects.RemoveAt(id - 1);
        snowSpeedVector3.RemoveAt(id - 1);
        snowAccVector3.RemoveAt(id - 1);
    }
    private void CreateSnowFlake()
    {
        int max = snowMaxCount;
        //伪重力地图雪花数量更多，且横向范围和速度更大
        float extraX = 1;
        if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//当前是深渊boss战
        {
            max *= 3;
            extraX = 1.5f;
        }

        // The while loop refills to the cap in a single frame, so a batch of flakes appears at
        // once above and right of the view.
        while (snowEffects.Count < max)
        {
            snowEffects.Add(Instantiate(snowPrefab, transform));
            // x is 270..809, scaled by 1.5 on boss stages, and y is 480..1439, so flakes start off
            // screen and drift in diagonally.
            snowEffects[snowEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(270, 810) * extraX, Random.Range(480, 480 * 3), 0);
            float size = Random.Range(0.1f, 1);
            snowEffects[snowEffects.Count - 1].transform.localScale = new Vector3(size, size, 1);
            // Horizontal speed is -540..-271 (scaled on boss stages) and vertical speed is a fixed
            // -800; acceleration x is -100..-1.
            snowSpeedVector3.Add(new Vector3(Random.Range(-540, -270) * extraX, -800, 0));
            snowAccVector3.Add(new Vector3(Random.Range(-100, 0), 0, 0));
        }
    }
    private void MoveWindItem()
    {
        for (int i = windTrailEffects.Count; i >= 1; --i)
        {
            //只沿x轴向左移动
            windTrailEffects[i - 1].transform.localPosition += windTrailSpeed * Time.deltaTime;
        }
        for (int i = windLeafEffects.Count; i >= 1; --i)
        {
            //沿x轴向左移动，且顺时针旋转
            windLeafEffects[i - 1].transform.localPosition += windLeafSpeed * Time.deltaTime;
            // Leaf rotation is rebuilt from the current z Euler angle plus rotateSpeed times
            // deltaTime, which keeps the spin on the z axis only.
            Vector3 rotation = windLeafEffects[i - 1].transform.localRotation.eulerAngles;
            windLeafEffects[i - 1].transform.localRotation = Quaternion.Euler(0, 0, rotation.z + rotateSpeed * Time.deltaTime);
        }
        for (int i = windStoneEffects.Count; i >= 1; --i)
        {
            //只沿x轴向左移动
            windStoneEffects[i - 1].transform.localPosition += windTrailSpeed * Time.deltaTime;
        }
    }
    private void CheckWindItemRemove()
    {
        for (int i = windTrailEffects.Count; i >= 1; --i)
        {
            if (windTrailEffects[i - 1].transform.localPosition.x < -370)
            {
                RemoveOneWindTrail(i);
            }
        }
        for (int i = windLeafEffects.Count; i >= 1; --i)
        {
            if (windLeafEffects[i - 1].transform.localPosition.x < -370)
            {
                RemoveOneWindLeaf(i);
            }
        }
        for (int i = windStoneEffects.Count; i >= 1; --i)
        {
            // Stones are culled much earlier than trails (x < -103 instead of -370); reaching that
            // line counts as hitting the hero.
            if (windStoneEffects[i - 1].transform.localPosition.x < -103)
            {
                //hero碰到石头
                if (GameStatus.CurrentPlayMode == PlayMode.abyss)
                {
                    int sceneAttriValue = GameSlot.dataBag.CurrentAbyssStage.sceneAttriValue;
                    // Damage comes from the item library for item 17 at the stage's scene
                    // attribute value. RemoveHP gets a random second argument of 2..5.
                    int dmg = MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(17, sceneAttriValue);
                    GameSlot.dataBag.hero.RemoveHP(dmg, Random.Range(2, 6));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_hit_by_weather_stone"].ToString(), 29, new Color(0.7f, 0.2f, 0.2f), new Vector3(-135, 280, 0), ""));

                }
                // The stone is removed whether or not the abyss penalty applied.
                RemoveOneWindStone(i);
            }
        }
    }
    private void RemoveOneWindTrail(int id)
    {
        Destroy(windTrailEffects[id - 1]);
        windTrailEffects[id - 1] = null;
        windTrailEffects.RemoveAt(id - 1);
    }
    private void RemoveOneWindLeaf(int id)
    {
        Destroy(windLeafEffects[id - 1]);
        windLeafEffects[id - 1] = null;
        windLeafEffects.RemoveAt(id - 1);
    }
    private void RemoveOneWindStone(int id)
    {
        Destroy(windStoneEffects[id - 1]);
        windStoneEffects[id - 1] = null;
        windStoneEffects.RemoveAt(id - 1);
    }
    private void CreateWindItem()
    {
        int windTrailCnt = windTrailCount;
        int windLeafCnt = windLeafCount;
        int windStoneCnt = windStoneCount;
        //伪重力地图风的数量更多
        if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//当前是深渊boss战
        {
            // Only the stone cap is tripled on boss stages; trail and leaf counts stay the same.
            windStoneCnt *= 3;
        }
        while (windTrailEffects.Count < windTrailCnt)
        {
            //风从右边刮来
            windTrailEffects.Add(Instantiate(stoneWindPrefab[0], transform));
            // Spawns off the right edge (x 370..809) at any height, so items blow in from the
            // right.
            windTrailEffects[windTrailEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(370, 810), Random.Range(-480, 480), 0);
        }
        while (windLeafEffects.Count < windLeafCnt)
        {
            //风从右边刮来
            int prefab = Random.Range(1, 3);
            windLeafEffects.Add(Instantiate(stoneWindPrefab[prefab], transform));
            windLeafEffects[windLeafEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(370, 810), Random.Range(-480, 480), 0);
            windLeafEffects[windLeafEffects.Count - 1].transform.localRotation = Quaternion.Euler(0, 0, Random.Range(1, 360));

        }
        if (IsToAddWindStone)
        {
            while (windStoneEffects.Count < windStoneCnt)
            {
                //风从右边刮来
                windStoneEffects.Add(Instantiate(stoneWindPrefab[3], transform));
                // Stones spawn in a narrower upper band, y 150..409.
                windStoneEffects[windStoneEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(320, 810), Random.Range(150, 410), 0);
            }
            IsToAddWindStone = false;
        }

    }

    public void CheckClickStone()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The screen-space mouse position is shifted by (270, 480) before it is compared with
            // the stones' local positions.
            Vector3 clickPos = new Vector3(Input.mousePosition.x - 270, Input.mousePosition.y - 480, 0);
            Debug.Log(clickPos);
            for (int i = windStoneEffects.Count; i >= 1; --i)
            {
                // Stones are checked from the end of the list, and a click within 50 units takes
                // the first one found.
                if(Vector3.Distance(windStoneEffects[i - 1].transform.localPosition,clickPos) < 50)
                {
                    RemoveOneWindStone(i);
                    // With 16 or more bag items the stone is still destroyed, but no item is added
                    // and no text is shown.
                    if (GameSlot.dataBag.item.Count >= 16)
                    {
                        break;
                    }
                    int sceneAttriValue = GameSlot.dataBag.CurrentAbyssStage.sceneAttriValue;
                    GameSlot.dataBag.AddNewItem(17, sceneAttriValue);
                    string absorbText = SentenceBank.pack.sentences["abyss_bag_absorb_stone"].ToString();
                    // Each absorb message is placed 40 units lower per
                    // GameStatus.weatherAbsorbTextBulletCount.
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(absorbText, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0f)));
                    // Returning here means one click absorbs at most one stone.
                    return;
                }
            }
        }
    }

    private void MoveRain()
    {
        for (int i = rainEffects.Count; i >= 1; --i)
        {
            rainEffects[i - 1].transform.localPosition += rainSpeedVector3[i - 1] * Time.deltaTime;
        }
        for (int i = rainOnGlassEffects.Count; i >= 1; --i)
        {
            rainOnGlassCD[i - 1] -= Time.deltaTime;
            // During its last second a glass drop's alpha equals its remaining time, for example
            // 0.4 s left gives alpha 0.4; before that it stays opaque white.
            if (rainOnGlassCD[i - 1] < 1)
            {
                rainOnGlassImage[i - 1].color = new Color(1, 1, 1, rainOnGlassCD[i - 1]);
            }
            else
            {
                rainOnGlassImage[i - 1].color = Color.white;
            }
        }
    }

    private void CheckRainRemove()
    {
        for (int i = rainEffects.Count; i >= 1; --i)
        {
            if (rainEffects[i - 1].transform.localPosition.x < -290 || rainEffects[i - 1].transform.localPosition.y < -500)//小于-500时，飘出游戏区域，删除
            {
                RemoveOneRainEffect(i);
            }
        }
        for (int i = rainOnGlassEffects.Count; i >= 1; --i)
        {
            // A glass drop is removed when its timer runs out or when its bottom (y minus 40 times
            // scale) sinks below the pool surface at rainPoolLevel - 480.
            if (rainOnGlassCD[i - 1] < 0 || rainOnGlassEffects[i - 1].transform.localPosition.y - 40 * rainOnGlassEffects[i - 1].transform.localScale.x < rainPoolLevel - 480)//时间到或被水池淹没时，删除
            {
                RemoveOneRainOnGlassEffect(i);
            }
        }
    }

    private void CheckRainPoolLevel()
    {
        int multiRateByMap = 1;
        // Only abyss boss stages with a water scene attribute ease the level and scroll the waves
        // three times faster.
        if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage && GameSlot.dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.water)//当前是深渊boss战且是水属性战场
        {
            multiRateByMap = 3;
        }
        // The 0.1 dead band stops the level from oscillating. Overshoot snaps to the target: at 25
        // units/s times 3 the level moves 75 units per second.
        if (rainPoolLevel < rainPoolTargetLevel - 0.1f)
        {
            rainPoolLevel += rainPoolLevelChangeSpeed * Time.deltaTime * multiRateByMap;
            if (rainPoolLevel >= rainPoolTargetLevel)
            {
                rainPoolLevel = rainPoolTargetLevel;
            }
        }
        if (rainPoolLevel > rainPoolTargetLevel + 0.1f)
        {
            rainPoolLevel -= rainPoolLevelChangeSpeed * Time.deltaTime * multiRateByMap;
            if (rainPoolLevel <= rainPoolTargetLevel)
            {
                rainPoolLevel = rainPoolTargetLevel;
            }
        }

        // A pool at 0 or below is hidden by zero scale instead of being deactivated.
        if (rainPoolLevel > 0)
        {
            rainPool.transform.localScale = Vector3.one;
            poolCordX -= rainPoolWaveMoveSpeed * Time.deltaTime * multiRateByMap;
            // Wrapping by 540 keeps the scroll continuous: -272 becomes 268.
            if (poolCordX <= -270)
            {
                poolCordX += 540;
            }
            // The y formula -960 + rainPoolLevel raises the pool sprite one unit per unit of
            // level.
            rainPool.transform.localPosition = new Vector3(poolCordX, -480 - 480 + rainPoolLevel, 0);
        }
        else
        {
            rainPool.transform.localScale = Vector3.zero;
        }
        // The hint depends on the target, not the current level, so it appears as soon as deep
        // water is requested, and only in the plain playing state.
        if(rainPoolTargetLevel>= waterDeepLevel && GameStatus.CurrentSceneState == SceneState.playing)
        {
            suckWaterHint.transform.localScale = Vector3.one;
            if(shakeCD > 0.01f)
            {
                suckWaterCDText.text = "冷却中……"+MyStrFunc.GetRecordTimeByFloat(shakeCD);
            }
            else
            {
                suckWaterCDText.text = "";

            }
        }
        else
        {
            suckWaterHint.transform.localScale = Vector3.zero;
        }
    }

    private void RemoveOneRainEffect(int id)
    {
        Destroy(rainEffects[id - 1]);
        rainEffects[id - 1] = null;
        rainEffects.RemoveAt(id - 1);
        rainSpeedVector3.RemoveAt(id - 1);
    }

    private void RemoveOneRainOnGlassEffect(int id)
    {
        Destroy(rainOnGlassEffects[id - 1]);
        rainOnGlassEffects[id - 1] = null;
        rainOnGlassEffects.RemoveAt(id - 1);
        rainOnGlassCD.RemoveAt(id - 1);
        rainOnGlassImage.RemoveAt(id - 1);
    }
    private void CreateRainDrop()
    {
        int max = rainMaxCount;
        if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//当前是深渊boss战
        {
            max *= 3;
        }
        while (rainEffects.Count < max)
        {
            rainEffects.Add(Instantiate(rainPrefab[0], transform));
            // Streaks start above and right of the view, x 270..809 and y 480..1439.
            rainEffects[rainEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(270, 810), Random.Range(480, 480 * 3), 0);
            float size = Random.Range(0.8f, 1);
            rainEffects[rainEffects.Count - 1].transform.localScale = new Vector3(size, size, 1);
            // The same 59–62° angle sets both the sprite rotation and the velocity direction.
            Vector3 rotation = new Vector3(0, 0, Random.Range(59f, 62f));
            rainEffects[rainEffects.Count - 1].transform.localRotation = Quaternion.Euler(rotation);
            float speed = 1101.45f;
            // Speed magnitude is fixed. At 60°, x = -1101.45 × 0.5 ≈ -551 and y = -1101.45 × 0.866
            // ≈ -954 units per second, down and to the left.
            float xSpeed = -speed * Mathf.Cos(rotation.z / 180 * Mathf.PI);
            float ySpeed = -speed * Mathf.Sin(rotation.z / 180 * Mathf.PI);
            rainSpeedVector3.Add(new Vector3(xSpeed, ySpeed, 0));
        }
    }
    private void CreateRainOnGlass()
    {
        int max = rainOnGlassMaxCount;
        if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//当前是深渊boss战
        {
            max *= 3;
        }
        while (rainOnGlassEffects.Count < max)
        {
            rainOnGlassEffects.Add(Instantiate(rainPrefab[1], transform));
            // The lower bound keeps new drops above the pool surface (-480 + level), capped at 479
            // so the range stays valid when the pool covers the view.
            rainOnGlassEffects[rainOnGlassEffects.Count - 1].transform.localPosition = new Vector3(Random.Range(-270, 270), Random.Range(Mathf.Min(480 - 1, -480 + rainPoolLevel), 480), 0);
            float size = Random.Range(0.5f, 1);
            rainOnGlassEffects[rainOnGlassEffects.Count - 1].transform.localScale = new Vector3(size, size, 1);
            rainOnGlassImage.Add(rainOnGlassEffects[rainOnGlassEffects.Count - 1].GetComponent<Image>());
            // Each drop lives 4 to 7 seconds before CheckRainRemove deletes it.
            rainOnGlassCD.Add(Random.Range(4f, 7f));
        }
    }
}
