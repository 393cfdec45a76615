/*
 * Opens outside web pages through Application.OpenURL, one fixed address per static method. The
 * three methods that take an int id append it to the address as decimal text, with no check on its
 * sign or range.
 */
using UnityEngine;

//外部链接：QQ群、论坛、B站、微信感谢页
public class MyLinks
{
    public static void OpenQQGroup(int id)
    {
        Application.OpenURL("https://qm.qq.com/q/abyss_group_" + id);
    }

    public static void OpenWeChatThankPage()
    {
        Application.OpenURL("https://mp.weixin.qq.com/s/abyss_thanks");
    }

    public static void OpenBilibiliPage(int id)
    {
        Application.OpenURL("https://space.bilibili.com/" + id);
    }

    public static void OpenForum(int id)
    {
        Application.OpenURL("https://www.taptap.cn/app/" + id + "/topic");
    }

    public static void OpenSecretQQGroup()
    {
        Application.OpenURL("https://qm.qq.com/q/abyss_secret_club");
    }
}
