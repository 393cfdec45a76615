/*
 * Animates one floating text label in one of three styles chosen by bType, after StartAnimation
 * sets the flag and resets the clock t. Update advances t by frame time and moves, scales or fades
 * the object to match, destroying it when its style's timeline or path ends. The Text component is
 * cached in Start, and the drop style needs it for its colour changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuperTextBulletUnit : MonoBehaviour {

    /// <summary>
    /// 文字的类型
    /// </summary>
    public SuperTextBulletType bType;

    /// <summary>
    /// 是否开始动画
    /// </summary>
    bool isStart;

    /// <summary>
    /// 动画播放的时间
    /// </summary>
    float t;

    /// <summary>
    /// 文字控件
    /// </summary>
    Text text;

    /// <summary>
    /// 文字的最基本颜色
    /// </summary>
    public Color basicColor;

    /// <summary>
    /// 文字的起始位置
    /// </summary>
    public Vector3 startPosition;

    /// <summary>
    /// 文字的长度
    /// </summary>
    public int width;

	// Use this for initialization
	void Start () {
        text = this.GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        if (isStart)
        {
            t += Time.deltaTime;

            if(bType == SuperTextBulletType.normal)
            {
                if (t < 0.5f)
                {
                    // Normal style: the Y scale grows from 0 to 1 over the first 0.5 s while the
                    // label rises at speed (80) units per second; it keeps rising until 1 s, then
                    // shrinks uniformly to 0 by 1.5 s.
                    transform.localScale = new Vector3(1f, t * 2, 1f);
                    transform.localPosition += new Vector3(0, speed * Time.deltaTime, 0);
                }
                else if (t < 1f)
                {
                    transform.localPosition += new Vector3(0, speed * Time.deltaTime, 0);
                }
                else if (t < 1.5f)
                {
                    transform.localPosition += new Vector3(0, speed * Time.deltaTime, 0);
                    transform.localScale = new Vector3((1.5f - t) * 2, (1.5f - t) * 2, 1f);
                }
                else
                {
                    Destroy(gameObject);
                }
            } else if(bType == SuperTextBulletType.drop)
            {
                if (t < 1.5f)
                {
                    // Drop style follows a parabola from startPosition: x = 100t and y = 200t -
                    // 200t², so it peaks at y = 50 when t = 0.5, is back at y = 0 at t = 1 and
                    // ends at y = -150 at t = 1.5. Alpha fades in over 0.25 s and out over the
                    // last 0.5 s.
                    transform.localPosition = startPosition + new Vector3(t * 100f, -0.02f * (t * t * 10000f) + 200 * t, 0);
                    if (t < 0.25f)
                    {
                        text.color = new Color(basicColor.r, basicColor.g, basicColor.b, t * 4f);
                    }
                    else if (t >= 1f)
                    {
                        text.color = new Color(basicColor.r, basicColor.g, basicColor.b, (1.5f - t) * 2f);
                    }
                } else
                {
                    Destroy(gameObject);
                }
            } else if(bType == SuperTextBulletType.fly_by)
            {
                transform.localPosition += new Vector3(-500f * Time.deltaTime, 0, 0);
                // Fly-by style moves left at 500 units per second; Y scale is 1.3 minus |x|/600,
                // clamped to 0..1, so it is full size within |x| ≤ 180 and flat at |x| ≥ 780.
                float scaleY = 1.3f - Mathf.Abs(transform.localPosition.x) / 600f;
                transform.localScale = new Vector3(1f, Mathf.Min(1f, Mathf.Max(0, scaleY)), 1f);
                // Destroyed once it passes x = -270 minus half its width, e.g. -320 for width 100.
                if (transform.localPosition.x < -270 - width/2)
                {
                    Destroy(gameObject);
                }
            }
        }
	}

    /// <summary>
    /// 初始化开始动画
    /// </summary>
    public void StartAnimation()
    {
        this.isStart = true;
        t = 0;
        if (bType == SuperTextBulletType.normal)
        {
            transform.localScale = new Vector3(1f, 0f, 1f);
        } else if(bType == SuperTextBulletType.drop)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// 开始走的速度
    /// </summary>
    float speed = 80f;
}
