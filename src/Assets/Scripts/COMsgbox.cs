/*
 * Shows queued message boxes one at a time. Code adds a MsgBox to the static queue; Update takes
 * the first one whenever nothing is shown, fills in the title, text and button labels, and scales
 * the parts to full size. ClickChoice hands the chosen button's order to GameSlot unless it is
 * none, then hides the box so the next frame can show the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//消息框管理：newMsgBoxList中的框逐个显示，点按钮后把它的系统指令交给GameSlot
public class COMsgbox : MonoBehaviour
{
    public static List<MsgBox> newMsgBoxList = new List<MsgBox>();
    public static bool IsMsgBoxOn { get { return isShown || newMsgBoxList.Count > 0; } }//框显示中或等待显示
    static bool isShown = false;

    [SerializeField]
    GameObject msgBox;
    [SerializeField]
    GameObject msgBoxTitle;
    [SerializeField]
    GameObject msgBoxText;
    [SerializeField]
    GameObject[] msgBoxBtn = new GameObject[4];
    MsgBoxUnit msgBoxUnit;
    MsgBox currentMsgBox;

    void Start()
    {
        msgBoxUnit = msgBox.GetComponent<MsgBoxUnit>();
        // With isOn false, the && in ShowMsgBox stops before reading currentMsgBox, which is still
        // null here.
        ShowMsgBox(false);
    }

    void Update()
    {
        if (!isShown && newMsgBoxList.Count > 0)
        {
            currentMsgBox = newMsgBoxList[0];
            newMsgBoxList.RemoveAt(0);
            msgBoxTitle.GetComponent<Text>().text = currentMsgBox.title;
            msgBoxText.GetComponent<Text>().text = currentMsgBox.text;
            for (int i = 1; i <= msgBoxBtn.Length && i <= currentMsgBox.btnStrList.Count; i++)
            {
                msgBoxBtn[i - 1].GetComponent<Text>().text = currentMsgBox.btnStrList[i - 1];
            }
            ShowMsgBox(true);
        }
    }

    //第i个按钮（从1开始）
    public void ClickChoice(int i)
    {
        if (!isShown || i > currentMsgBox.btnOrderList.Count)
        {
            return;
        }
        if (currentMsgBox.btnOrderList[i - 1].funType != SystemFunctionType.none)
        {
            GameSlot.AddSystemOrderFunction(currentMsgBox.btnOrderList[i - 1]);
        }
        ShowMsgBox(false);
    }

    void ShowMsgBox(bool isOn)
    {
        Vector3 s = isOn ? Vector3.one : Vector3.zero;
        msgBoxUnit.transform.localScale = s;
        msgBoxTitle.transform.localScale = s;
        msgBoxText.transform.localScale = s;
        for (int i = 1; i <= msgBoxBtn.Length; i++)
        {
            // Buttons beyond the box's labels stay at scale zero; for example, a yes/no box hides
            // buttons 3 and 4.
            msgBoxBtn[i - 1].transform.localScale = isOn && i <= currentMsgBox.btnStrList.Count ? Vector3.one : Vector3.zero;
        }
        isShown = isOn;
    }
}
