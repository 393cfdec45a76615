/*
 * Drives the story-mode city backdrop through a day-night cycle. While a playing scene is active,
 * the mode is story and the layer is scaled above 0.1, each frame steps
 * GameSlot.currentDayNightTime toward GameSlot.newDayNightTime. It then reads the clock back as
 * hours through T to place the sun and moon and to tint the sky, stars, foreground and clouds.
 * Last, it scrolls the two clouds. Weather flags in GameSlot blend a tint into every colour, and
 * the Image components cached in Start must exist before the first Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COBackLayer_01_City : MonoBehaviour
{
    /// <summary>
    /// The two clouds scroll and wrap in MoveCloud; Start reads indices 0 and 1, so the serialized
    /// array needs at least two entries.
    /// </summary>
    [SerializeField]
    GameObject[] cloud = new GameObject[2];
    [SerializeField]
    float cloudSpeed = 50f;

    [SerializeField]
    private GameObject sky;
    [SerializeField]
    private GameObject star;
    [SerializeField]
    private GameObject front;
    [SerializeField]
    private GameObject sun;
    [SerializeField]
    private GameObject moon;
    /// <summary>
    /// Filled in Start with the Image of the cloud at the same index.
    /// </summary>
    Image[] cloudImage = new Image[2];
    Image skyImage;
    Image starImage;
    Image frontImage;

    /// <summary>
    /// Hours used only by the ChangeT coroutine; the clock the backdrop draws from is
    /// GameSlot.currentDayNightTime.
    /// </summary>
    float t = 18f;

    /// <summary>
    /// Per-channel multiplier (red, green, blue) applied to every backdrop colour; it starts
    /// untinted and eases toward a weather tint in UpdateBrightness.
    /// </summary>
    Vector3 weatherDarkCoef = Vector3.one;

    // Start is called before the first frame update
    void Start()
    {
        skyImage = sky.GetComponent<Image>();
        starImage = star.GetComponent<Image>();
        frontImage = front.GetComponent<Image>();

        for(int i=1;i<=2;++i)
        {
            cloudImage[i - 1] = cloud[i - 1].GetComponent<Image>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_story || GameStatus.CurrentSceneState == SceneState.playing_chapter || GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            // A layer scale above 0.1 is taken as the sign that this backdrop is showing.
            if (GameStatus.CurrentPlayMode == PlayMode.story &&(this.transform.localScale.x > 0.1f))
            {
                CheckNewDayNightTime();
                UpdateBrightness();
                MoveCloud();
            }
            
        }
    }
    void CheckNewDayNightTime()
    {
        // Clock values are thousandths of an hour, 24000 per day, as the 0.001 factor in T shows.
        int targetDayNight = MyMathf.AdjustTimeInt(GameSlot.newDayNightTime);
        // An instant change consumes the flag and jumps straight to the target without animating.
        if(GameSlot.instantTimeChange == true)
        {
            GameSlot.instantTimeChange = false;
            GameSlot.currentDayNightTime = targetDayNight;

            Debug.Log("t instant changed");
            return;
        }

        if (GameSlot.currentDayNightTime == targetDayNight)
        {
            return;
        }

        // The clock only runs forward, so a target earlier than the current value is reached by
        // moving current back one day. Example: current 22000 and target 2000 give -2000, which
        // then climbs to 2000 through midnight.
        if (GameSlot.currentDayNightTime > targetDayNight)
        {
            GameSlot.currentDayNightTime -= 24000;
        }

        
        // Each frame adds (deltaTime + RealReadRushPower) * 1000, so with no rush one real second
        // moves one in-game hour, about 17 units per frame at 60 fps; the clamp below stops
        // overshoot.
        GameSlot.currentDayNightTime += Mathf.RoundToInt((Time.deltaTime + GameSlot.RealReadRushPower) * 1000 );
        if (GameSlot.currentDayNightTime > targetDayNight)
        {
            GameSlot.currentDayNightTime = targetDayNight;
        }
    }
    /// <summary>
    /// Animates t toward the requested time in hours. It reads GameSlot.newDayNightTime once and
    /// then overwrites it with 99999. When the target is earlier, it wraps t back 24 hours, then
    /// advances and clamps t each frame.
    /// </summary>
    IEnumerator ChangeT()
    {
        int newTime = GameSlot.newDayNightTime;
        GameSlot.newDayNightTime = 99999;
        if (newTime * 0.001f < t)
        {
            t -= 24;
        }
        while (t < newTime * 0.001f)
        {
            t += Time.deltaTime + GameSlot.RealReadRushPower;
            if (t > newTime * 0.001f)
            {
                t = newTime * 0.001f;
            }
            yield return 0;
        }
    }

    
    public float T
    {
        // Hours as a float, e.g. an adjusted clock of 6500 reads as 6.5.
        get { return MyMathf.AdjustTimeInt(GameSlot.currentDayNightTime) * 0.001f; }
    }

    void UpdateBrightness()
    {
        if(GameStatus.CurrentPlayMode == PlayMode.story)
        {
            // Rain and snow take precedence over heat. Lerping by 5 * deltaTime each frame is an
            // exponential ease that closes about 8% of the gap per frame at 60 fps.
            if (GameSlot.IsInWaterWeather || GameSlot.IsInSnowWeather)
            {
                weatherDarkCoef = Vector3.Lerp(weatherDarkCoef, new Vector3(0.5f, 0.5f, 0.6f), 5 * Time.deltaTime);
            }
            else if (GameSlot.IsInHotWeather)
            {
                weatherDarkCoef = Vector3.Lerp(weatherDarkCoef, new Vector3(1f, 0.5f, 0.5f), 5 * Time.deltaTime);
            }
            else
            {
                weatherDarkCoef = Vector3.Lerp(weatherDarkCoef, new Vector3(1f, 1f, 1f), 5 * Time.deltaTime);
            }
        }

        // The sun is up from 4 to 20, with its angle running 0 to pi over those 16 hours. x goes
        // from 400 to -400, and y peaks at 400 when T is 12 (angle pi/2, x 0). Outside that window
        // the sun is parked at (300, -400).
        if (T < 4)
        {
            sun.transform.localPosition = new Vector3(300, -400, 0);
        }else if (T < 20)
        {
            float ty = Mathf.Sin((T - 4) / 16 * Mathf.PI) * 800;
            float tx = Mathf.Cos((T - 4) / 16 * Mathf.PI) * 400;
            sun.transform.localPosition = new Vector3(tx, -400+ty, 0);
        }
        else
        {
            sun.transform.localPosition = new Vector3(300, -400, 0);
        }

        // The moon uses the same 16-hour arc from 16 to 8: (T - 16) for the evening and (T + 8)
        // after midnight. Both give angle pi/2 at midnight, so the two branches meet. Between 8
        // and 16 the moon is parked.
        if (T < 8)
        {
            float ty = Mathf.Sin((T + 8) / 16 * Mathf.PI) * 800;
            float tx = Mathf.Cos((T + 8) / 16 * Mathf.PI) * 400;
            moon.transform.localPosition = new Vector3(tx, -400 + ty, 0);
        }
        else if (T < 16)
        {
            moon.transform.localPosition = new Vector3(300, -400, 0);
        }
        else
        {
            float ty = Mathf.Sin((T -16) / 16 * Mathf.PI) * 800;
            float tx = Mathf.Cos((T -16) / 16 * Mathf.PI) * 400;
            moon.transform.localPosition = new Vector3(tx, -400 + ty, 0);
        }

        // Brightness is 0.2 at night, ramps linearly to 1 from 4 to 8, stays full from 8 to 16,
        // and falls back to 0.2 from 16 to 20, scaled per channel by weatherDarkCoef. Stars stay
        // white and change only alpha. Example: at T = 6, brightness is 0.2 + 0.5 * 0.8 = 0.6 and
        // star alpha is 0.5.
        Color c = Color.white;
        if (T < 4)
        {
            c = new Color(0.2f * weatherDarkCoef.x, 0.2f * weatherDarkCoef.y, 0.2f * weatherDarkCoef.z);
            skyImage.color = c;
            starImage.color = new Color(1,1,1,1);
            frontImage.color = c;
            cloudImage[0].color = c;
            cloudImage[1].color = c;
        }
        else if (T < 8)
        {
            c = new Color((0.2f + (T - 4) / 4 * 0.8f) * weatherDarkCoef.x, (0.2f + (T - 4) / 4 * 0.8f) * weatherDarkCoef.y, (0.2f + (T - 4) / 4 * 0.8f) * weatherDarkCoef.z);
            skyImage.color = c;
            starImage.color = new Color(1, 1, 1, 1-(T-4)/4);
            frontImage.color = c;
            cloudImage[0].color = c;
            cloudImage[1].color = c;
        }
        else if (T < 16)
        {
            c = new Color(1f * weatherDarkCoef.x, 1f * weatherDarkCoef.y, 1f * weatherDarkCoef.z);
            skyImage.color = c;
            starImage.color = new Color(1, 1, 1, 0);
            frontImage.color = c;
            cloudImage[0].color = c;
            cloudImage[1].color = c;
        }
        else if (T < 20)
        {
            c = new Color((1f - (T - 16) / 4 * 0.8f) * weatherDarkCoef.x, (1f - (T - 16) / 4 * 0.8f) * weatherDarkCoef.y, (1f - (T - 16) / 4 * 0.8f) * weatherDarkCoef.z);
            skyImage.color = c;
            starImage.color = new Color(1, 1, 1, (T-16)/4);
            frontImage.color = c;
            cloudImage[0].color = c;
            cloudImage[1].color = c;
        }
        else
        {
            c = new Color(0.2f * weatherDarkCoef.x, 0.2f * weatherDarkCoef.y, 0.2f * weatherDarkCoef.z);
            skyImage.color = c;
            starImage.color = new Color(1,1,1,1);
            frontImage.color = c;
            cloudImage[0].color = c;
            cloudImage[1].color = c;
        }
    }

    /// <summary>
    /// Each cloud drifts left, and once past x = -405 it jumps right by 810, so the clouds loop
    /// within an 810-unit span. The jump keeps the overshoot, so the spacing between the two clouds
    /// holds.
    /// </summary>
    void MoveCloud()
    {
        for(int i=1;i<=2;++i)
        {
            cloud[i - 1].transform.localPosition -= new Vector3( cloudSpeed * Time.deltaTime,0,0);
            if(cloud[i-1].transform.localPosition.x <-405)
            {
                cloud[i - 1].transform.localPosition += new Vector3(810, 0, 0);
            }
        }
    }

    
}
