/*
 * Describes one message box as a title, a body text and two parallel lists, where button n's label
 * and order share index n-1. The constructors chain down to two forms. One is a yes box with an
 * optional no button that only closes. The other is a titled choice box that uses the given lists
 * as they are, with empty body text.
 */
using System.Collections.Generic;

//消息框：标题、正文，以及每个按钮的文字和它的系统指令（none只关闭）
public class MsgBox
{
    public string title;
    public string text;
    public List<string> btnStrList = new List<string>();
    public List<SystemOrderFunctionUnit> btnOrderList = new List<SystemOrderFunctionUnit>();

    //提示框：只有一个按钮
    public MsgBox(string title1, string text1) : this(title1, text1, SystemFunctionType.none, true)
    {
    }

    //确认框：是/否
    public MsgBox(string title1, string text1, SystemFunctionType fun1) : this(title1, text1, fun1, false)
    {
    }

    public MsgBox(string title1, string text1, SystemFunctionType fun1, bool isSingleBtn) : this(title1, text1, new SystemOrderFunctionUnit(fun1), isSingleBtn)
    {
    }

    //isSingleBtn：只有"是"按钮，没有"否"
    public MsgBox(string title1, string text1, SystemOrderFunctionUnit fun1, bool isSingleBtn)
    {
        title = title1;
        text = text1;
        // Yes always comes first, so ClickChoice(1) runs fun1 and ClickChoice(2) only closes.
        btnStrList.Add(SentenceBank.pack.sentences["yes"]);
        btnOrderList.Add(fun1);
        if (!isSingleBtn)
        {
            btnStrList.Add(SentenceBank.pack.sentences["no"]);
            btnOrderList.Add(new SystemOrderFunctionUnit(SystemFunctionType.none));
        }
    }

    //两个带文字的选项
    public MsgBox(string title1, string str1, SystemFunctionType fun1, string str2, SystemFunctionType fun2)
        : this(title1, str1, new SystemOrderFunctionUnit(fun1), str2, new SystemOrderFunctionUnit(fun2))
    {
    }

    public MsgBox(string title1, string str1, SystemOrderFunctionUnit fun1, string str2, SystemOrderFunctionUnit fun2)
        : this(title1, new List<string> { str1, str2 }, new List<SystemOrderFunctionUnit> { fun1, fun2 })
    {
    }

    //剧情选择：每个选项一个按钮
    public MsgBox(string title1, List<string> strList, List<SystemOrderFunctionUnit> orderList)
    {
        title = title1;
        text = "";
        // The caller's lists are kept, not copied, so changing them later changes this box.
        btnStrList = strList;
        btnOrderList = orderList;
    }
}
