/*
 * Queues floating text messages and turns them into on-screen objects. Callers add instances to
 * the static list. The static Update counts down each waiting entry's delay and, when it reaches
 * zero, builds a Text object with a SuperTextBulletUnit that animates it. Entries that have been
 * shown are dropped once their object is gone. A unique tagged entry is also dropped if an earlier
 * entry in the list has the same tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//飘字：加入superTextBulletList后，由Update显示成SuperTextBulletUnit，动画结束（物体被销毁）后移出列表
public class SuperTextBullet
{
    public static List<SuperTextBullet> superTextBulletList = new List<SuperTextBullet>();

    public string text;
    SuperTextBulletType bType;
    int fontSize;
    Color color;
    Vector3 position;
    string tag;//标签：isUnique时，同标签的飘字还在列表中就不再加入
    float delay;//等待多少秒后才显示
    bool isUnique;
    GameObject bulletObj;
    /// <summary>
    /// Set when the object is made. Together with a null bulletObj it marks a finished entry for
    /// removal.
    /// </summary>
    bool hasShown;

    public SuperTextBullet(string text1, int fontSize1, Color color1, Vector3 position1, string tag1 = "", float delay1 = 0f, bool isUnique1 = false)
        : this(SuperTextBulletType.normal, text1, fontSize1, color1, position1, tag1, delay1, isUnique1)
    {
    }

    public SuperTextBullet(SuperTextBulletType bType1, string text1, int fontSize1, Color color1, Vector3 position1, string tag1 = "", float delay1 = 0f, bool isUnique1 = false)
    {
        bType = bType1;
        text = text1;
        fontSize = fontSize1;
        color = color1;
        position = position1;
        tag = tag1;
        delay = delay1;
        isUnique = isUnique1;
    }

    //每帧调用一次
    public static void Update()
    {
        // Walking backwards lets RemoveAt run without shifting entries that have not been visited
        // yet.
        for (int i = superTextBulletList.Count; i >= 1; i--)
        {
            SuperTextBullet b = superTextBulletList[i - 1];
            if (b.bulletObj != null)
            {
                // While its object still exists, the entry is left alone during its animation.
                continue;
            }
            if (b.hasShown || b.IsRepeated(i))//已显示完毕，或同标签的还在列表中
            {
                superTextBulletList.RemoveAt(i - 1);
                continue;
            }
            b.delay -= Time.deltaTime;
            // A delay of 0 or less shows the entry on its first Update.
            if (b.delay <= 0)
            {
                b.Show();
            }
        }
    }

    bool IsRepeated(int orderId)
    {
        if (!isUnique || tag == "")
        {
            return false;
        }
        // Only entries before this one are checked, so the earliest entry with a tag is kept and
        // later duplicates are removed.
        for (int j = 1; j < orderId; j++)
        {
            if (superTextBulletList[j - 1].tag == tag)
            {
                return true;
            }
        }
        return false;
    }

    void Show()
    {
        hasShown = true;
        bulletObj = new GameObject("superTextBullet");
        Text t = bulletObj.AddComponent<Text>();
        t.text = text;
        t.fontSize = fontSize;
        t.color = color;
        bulletObj.transform.localPosition = position;
        SuperTextBulletUnit unit = bulletObj.AddComponent<SuperTextBulletUnit>();
        unit.bType = bType == SuperTextBulletType.rise ? SuperTextBulletType.normal : bType;//rise即向上飘的normal
        unit.basicColor = color;
        unit.startPosition = position;
        // Rough width estimate: 10 characters at size 26 give 260.
        unit.width = text.Length * fontSize;
        unit.StartAnimation();
    }
}
