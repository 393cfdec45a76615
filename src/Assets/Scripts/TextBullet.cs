/*
 * Logs a message and queues it as red floating text at (0, 400).
 */
using UnityEngine;

//错误/调试信息：打到日志，并在屏幕上方以红色飘字显示
public class TextBullet
{
    public static void printErrorInfoBullet(string msg)
    {
        Debug.Log(msg);
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(msg, 26, new Color(0.9f, 0.1f, 0.1f), new Vector3(0f, 400f, 0f)));
    }
}
