/*
 * Animates the title screen every frame while the scene state is title. Start caches each Image
 * component and firefly orbit setting, so it must run before the first Update. Update shows or
 * hides the date-limited banner, scrolls the bottle, clouds and waves with wrap-around, and blinks
 * the cat alert. It also runs a day–night cycle that recolours the sky, foreground and clouds and
 * moves the sun and moon. That cycle keeps its clock in static GameSlot fields, so the time of day
 * carries over when this object is recreated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COTitle : MonoBehaviour
{
    private string[] fuStr = new string[] { "服", "扶", "符", "伏", "福", "氟" };

    private string[] shuStr = new string[] { "数", "树", "术", "竖", "述", "漱" };

    //类星森林
    [SerializeField]
    private GameObject[] firefly = new GameObject[3];

    //最前
    [SerializeField]
    private List<GameObject> front = new List<GameObject>();

    //云
    [SerializeField]
    private GameObject[] cloud = new GameObject[2];
    [SerializeField]
    private float cloudSpeed = 50;
    //浪
    [SerializeField]
    private GameObject[] wave = new GameObject[2];
    [SerializeField]
    private float[] waveSpeed = new float[2];
    private Image[] waveImage = new Image[2];

    //瓶
    [SerializeField]
    private GameObject bottle;
    [SerializeField]
    private float bottleSpeed = 30;

    [SerializeField]
    private GameObject sky;

    [SerializeField]
    private GameObject star;
    //日月
    [SerializeField]
    private GameObject sun;
    [SerializeField]
    private GameObject moon;
    [SerializeField]
    private GameObject catAlert;

    private Image skyImage;
    private Image starImage;

    private List<Image> frontImage = new List<Image>();

    private Image[] cloudImage = new Image[2];
    private Image[] fireflyImage = new Image[3];

    /// <summary>
    /// Per-firefly orbit state: a fixed centre taken from the start position, a radius, an angular
    /// speed in radians per second and the current angle.
    /// </summary>
    private Vector3[] fireflyCenter = new Vector3[3];
    private float[] fireflyRadius = new float[3];
    private float[] fireflyRotateSpeed = new float[3];
    private float[] fireflyRadian = new float[3];

    [SerializeField]
    private GameObject fushuName;
    private Text fushuNameText;

    private float fushutime;

    [SerializeField]
    private GameObject dateLimitFreeBack;
    [SerializeField]
    private GameObject dateLimitFreeStr;

    private Text dateLimitFreeStrText;
    // Start is called before the first frame update
    void Start()
    {
        skyImage = sky.GetComponent<Image>();
        starImage = star.GetComponent<Image>();
        for (int i = 1; i <= front.Count; i++)
        {
            frontImage.Add(front[i - 1].GetComponent<Image>());
        }
        for (int i = 1; i <= 2; i++)
        {
            cloudImage[i - 1] = cloud[i - 1].GetComponent<Image>();
            waveImage[i - 1] = wave[i - 1].GetComponent<Image>();
        }
        for (int i = 1; i <= 3; i++)
        {
            fireflyImage[i - 1] = firefly[i - 1].GetComponent<Image>();
            fireflyCenter[i - 1] = firefly[i - 1].transform.localPosition;
            // For i = 1, 2, 3 this gives radii 45, 40, 35, speeds 1.1, 1.2, 1.3 rad/s and starting
            // angles 1.5, 1.0, 0.5 rad, so the three fireflies never move in step.
            fireflyRadius[i - 1] = 50 - 5 * i;
            fireflyRotateSpeed[i - 1] = 1f + i * 0.1f;
            fireflyRadian[i - 1] = 2f - i * 0.5f;
        }
        fushuNameText = fushuName.GetComponent<Text>();
        dateLimitFreeStrText = dateLimitFreeStr.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Every animation step is skipped in other scene states, so motion pauses while another
        // screen is shown.
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            CheckDateLimitFree();
            MoveBottle();
            MoveCloud();
            MoveWave();
            ChangeBright();
            MoveFireFly();
            UpdateCatAlert();
        }
    }

    private void CheckDateLimitFree()
    {
        // The banner is hidden by zero scale rather than by deactivating it, and its text is
        // rebuilt every frame from the year/month/day fields of the stored date.
        if(MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree())
        {
            dateLimitFreeBack.transform.localScale = Vector3.one;
            Vector3Int dateLimitFreeDate = MapDataLib.mdTestSetting.dateLimitFreeDate;
            dateLimitFreeStrText.text = "限时开放部分章节(截止" + dateLimitFreeDate.x + "/" + dateLimitFreeDate.y + "/" + dateLimitFreeDate.z + ")";
        }
        else
        {
            dateLimitFreeBack.transform.localScale = Vector3.zero;
        }
    }

    private void UpdateCatAlert()
    {
        // The cosine of 4t is above 0.5 for one third of each period of π/2 s (about 1.57 s), so
        // the alert shows for about 0.52 s of every cycle.
        if(Mathf.Cos(Time.time * 4)>0.5f)
        {
            catAlert.transform.localScale = Vector3.one;
        }
        else
        {
            catAlert.transform.localScale = Vector3.zero;
        }
    }

    private void ChangeFuShuName()
    {
        fushutime += Time.deltaTime;
        if (fushutime > 0.25f)
        {
            fushutime -= 0.25f;
            fushuNameText.text = (fuStr[UnityEngine.Random.Range(0, 6)] + shuStr[UnityEngine.Random.Range(0, 6)] + "小可爱");
        }
    }

    private void MoveBottle()
    {
        // The bottle drifts left at bottleSpeed while y bobs 5 units around -400 with a period of
        // π seconds.
        bottle.transform.localPosition = new Vector3(bottle.transform.localPosition.x - bottleSpeed * Time.deltaTime, -400 + Mathf.Cos(Time.time * 2f) * 5, 0);
        // Past x = -360 the bottle jumps 720 to the right, so it loops across a 720-wide strip; at
        // 30 units/s one pass takes 24 s.
        if(bottle.transform.localPosition.x<-360)
        {
            bottle.transform.localPosition += new Vector3(720, 0, 0);
        }
    }
    private void MoveCloud()
    {
        for(int i=1;i<=2;i++)
        {
            cloud[i - 1].transform.localPosition -= new Vector3(cloudSpeed * Time.deltaTime, 0, 0);
            // -810/2 is integer division giving -405; each cloud wraps by the full 810 width, so
            // the two clouds tile seamlessly.
            if(cloud[i-1].transform.localPosition.x<-810/2)
            {
                cloud[i - 1].transform.localPosition += new Vector3(810, 0, 0);
            }
        }
    }

    void MoveWave()
    {
        for (int i = 1; i <= 2; i++)
        {
            wave[i - 1].transform.localPosition -= new Vector3(waveSpeed[i-1] * Time.deltaTime, 0, 0);
            // Alpha follows the cosine of the wave's own x, clamped at 0, so each wave fades in
            // and out as it scrolls; the 50·i offset keeps the two waves out of phase.
            waveImage[i - 1].color = new Color(1f, 1f, 1f, Mathf.Max(0, Mathf.Cos((wave[i - 1].transform.localPosition.x + 50 * i) / 80)));
            // -660/2 is -330, and the wrap shifts the wave by 660.
            if (wave[i - 1].transform.localPosition.x < -660 / 2)
            {
                wave[i - 1].transform.localPosition += new Vector3(660, 0, 0);
            }
        }
    }
    private void MoveFireFly()
    {
        for (int i = 1; i <= 3; i++)
        {
            fireflyRadian[i - 1] += fireflyRotateSpeed[i - 1] * Time.deltaTime;
            // A single subtraction keeps the angle in [0, 2π) because one frame's step is far
            // smaller than 2π.
            if (fireflyRadian[i - 1] >= 2 * Mathf.PI)
            {
                fireflyRadian[i - 1] -= 2 * Mathf.PI;
            }
            firefly[i - 1].transform.localPosition = fireflyCenter[i - 1] + new Vector3(Mathf.Cos(fireflyRadian[i - 1]) * fireflyRadius[i - 1], Mathf.Sin(fireflyRadian[i - 1]) * fireflyRadius[i - 1], 0);
        }
    }
    private void ChangeBright()
    {
        // The clock normally advances 0.2 hours per second, so a 24-hour cycle takes 120 s.
        GameSlot.titleDayNightTime += Time.deltaTime * 0.2f;
        // Between 5 and 7 and between 17 and 19 an extra 2 per second is added (2.2 per second in
        // total), so dawn and dusk pass quickly.
        if(GameSlot.titleDayNightTime>5 && GameSlot.titleDayNightTime <7 || GameSlot.titleDayNightTime > 17 && GameSlot.titleDayNightTime < 19)
        {
            GameSlot.titleDayNightTime += Time.deltaTime * 2;
        }
        // Wraps back into 0–24; for example, 24.1 becomes 0.1.
        if(GameSlot.titleDayNightTime>24)
        {
            GameSlot.titleDayNightTime -= 24;
        }
        //6:00-18:00 day 2
        //18:00-6:00 night 1
        if(GameSlot.titleDayNightTime>=6 && GameSlot.titleDayNightPreT < 6)
        {
            // Crossing 6 upward switches to music page 2 and crossing 18 switches to page 1.
            // Comparing against the previous frame's value fires each switch once per crossing; a
            // wrap from 23.9 to 0.1 triggers neither.
            GameSound.NewMusicPage(2);
        }
        if (GameSlot.titleDayNightTime >= 18 && GameSlot.titleDayNightPreT < 18)
        {
            GameSound.NewMusicPage(1);
        }
        // Must be stored after both crossing checks so the next frame compares against this frame.
        GameSlot.titleDayNightPreT = GameSlot.titleDayNightTime;
        // The sun arcs only while titleT is in [4, 20): the angle runs 0 to π, x from 400 to -400,
        // and y peaks 800 above -400. At titleT 12 the angle is π/2, giving (0, 400). Outside that
        // range it is parked at (300, -400).
        if (GameSlot.titleT < 4)
        {
            sun.transform.localPosition = new Vector3(300, -400, 0);
        }
        else if(GameSlot.titleT < 20)
        {
            float y = Mathf.Sin((GameSlot.titleT - 4) / 16 * Mathf.PI) * 800;
            float x = Mathf.Cos((GameSlot.titleT - 4) / 16 * Mathf.PI) * 400;
            sun.transform.localPosition = new Vector3(x, -400 + y, 0);
        }
        else
        {
            sun.transform.localPosition = new Vector3(300, -400, 0);
        }

        // The moon uses one continuous arc from 16 through midnight to 8. At 16 the angle is 0, at
        // 24 and at 0 it is π/2 (both giving (0, 400)), and at 8 it is π. It is parked from 8 to
        // 16.
        if (GameSlot.titleT < 8)
        {
            float y = Mathf.Sin((GameSlot.titleT + 8) / 16 * Mathf.PI) * 800;
            float x = Mathf.Cos((GameSlot.titleT + 8) / 16 * Mathf.PI) * 400;
            moon.transform.localPosition = new Vector3(x, -400 + y, 0);
        }
        else if (GameSlot.titleT < 16)
        {
            moon.transform.localPosition = new Vector3(300, -400, 0);
        }
        else
        {
            float y = Mathf.Sin((GameSlot.titleT - 16) / 16 * Mathf.PI) * 800;
            float x = Mathf.Cos((GameSlot.titleT - 16) / 16 * Mathf.PI) * 400;
            moon.transform.localPosition = new Vector3(x, -400 + y, 0);
        }
        //天空背景
        if (GameSlot.titleT < 4)
        {
            // Night, before 4: everything dark at 0.2 brightness, with stars and fireflies fully
            // visible.
            skyImage.color = new Color(0.2f, 0.2f, 0.2f);
            starImage.color = new Color(1, 1, 1, 1);
            for (int i = 1; i <= 3; i++)
            {
                fireflyImage[i - 1].color = new Color(1, 1, 1, 1);
            }
            for (int i = 1; i <= front.Count; i++)
            {
                frontImage[i - 1].color = new Color(0.2f, 0.2f, 0.2f);
            }
            cloudImage[0].color = new Color(0.2f, 0.2f, 0.2f);
            cloudImage[1].color = new Color(0.2f, 0.2f, 0.2f);
        }
        else if (GameSlot.titleT < 8)
        {
            // Dawn ramp from 4 to 8: brightness 0.2 + (t−4)/4·0.8 while stars and fireflies fade
            // out. At t = 6 this gives brightness 0.6 and alpha 0.5.
            skyImage.color = new Color(0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f);
            starImage.color = new Color(1, 1, 1, 1 - (GameSlot.titleT - 4) / 4);
            for (int i = 1; i <= 3; i++)
            {
                fireflyImage[i - 1].color = new Color(1, 1, 1, 1 - (GameSlot.titleT - 4) / 4);
            }
            for (int i = 1; i <= front.Count; i++)
            {
                frontImage[i - 1].color = new Color(0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f);
            }
            cloudImage[0].color = new Color(0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f);
            cloudImage[1].color = new Color(0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f, 0.2f + (GameSlot.titleT - 4) / 4 * 0.8f);
        }
        else if (GameSlot.titleT < 16)
        {
            // Full day from 8 to 16: everything at full brightness, with stars and fireflies
            // transparent.
            skyImage.color = new Color(1f, 1f, 1f);
            starImage.color = new Color(1, 1, 1, 0);
            for (int i = 1; i <= 3; i++)
            {
                fireflyImage[i - 1].color = new Color(1, 1, 1, 0);
            }
            for (int i = 1; i <= front.Count; i++)
            {
                frontImage[i - 1].color = new Color(1f, 1f, 1f);
            }
            cloudImage[0].color = new Color(1f, 1f, 1f);
            cloudImage[1].color = new Color(1f, 1f, 1f);
        }
        else if (GameSlot.titleT < 20)
        {
            // Dusk ramp from 16 to 20, the mirror of dawn. At t = 18 brightness is 0.6 and star
            // alpha is 0.5.
            skyImage.color = new Color(1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f);
            starImage.color = new Color(1, 1, 1, (GameSlot.titleT - 16) / 4);
            for (int i = 1; i <= 3; i++)
            {
                fireflyImage[i - 1].color = new Color(1, 1, 1, (GameSlot.titleT - 16) / 4);
            }
            for (int i = 1; i <= front.Count; i++)
            {
                frontImage[i - 1].color = new Color(1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f);
            }
            cloudImage[0].color = new Color(1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f);
            cloudImage[1].color = new Color(1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f, 1f - (GameSlot.titleT - 16) / 4 * 0.8f);
        }
        else
        {
            // From 20 onward, the same night colours as before 4.
            skyImage.color = new Color(0.2f, 0.2f, 0.2f);
            starImage.color = new Color(1, 1, 1, 1);
            for (int i = 1; i <= 3; i++)
            {
                fireflyImage[i - 1].color = new Color(1, 1, 1, 1);
            }
            for (int i = 1; i <= front.Count; i++)
            {
                frontImage[i - 1].color = new Color(0.2f, 0.2f, 0.2f);
            }
            cloudImage[0].color = new Color(0.2f, 0.2f, 0.2f);
            cloudImage[1].color = new Color(0.2f, 0.2f, 0.2f);
        }
    }
}
