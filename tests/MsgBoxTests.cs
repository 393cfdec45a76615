/*
 * Builds a COMsgbox in an empty scene, puts boxes straight onto its static queue and clicks its
 * buttons. It checks when IsMsgBoxOn turns off and what reaches GameSlot's system order list.
 */
using StandIn;
using UnityEngine;
using Xunit;

// COMsgbox: a queued box counts as on until it is answered, is shown, and its buttons hand their actions to GameSlot's system order list.
[Collection("game statics")]
public class MsgBoxTests
{
    static COMsgbox NewMsgBox()
    {
        // Scene 99 is an empty scene set up here. The sentence bank gets only the yes and no
        // strings, and both static lists are cleared because they outlive each test.
        Player.SetScene(99, () => { });
        Player.LoadScene(99);
        SentenceBank.LoadData("yes=是\nno=否");
        GameSlot.systemOrderFunctionList.Clear();
        COMsgbox.newMsgBoxList.Clear();
        var box = new GameObject("msgBoxManager").AddComponent<COMsgbox>();
        Player.RunFrame();
        return box;
    }

    [Fact]
    public void AButtonsActionReachesTheSystemOrderListAndNoneOnlyCloses()
    {
        var box = NewMsgBox();
        Assert.False(COMsgbox.IsMsgBoxOn);
        COMsgbox.newMsgBoxList.Add(new MsgBox("警告", "要读取这个存档吗？", new SystemOrderFunctionUnit(SystemFunctionType.loadSlot, 3), false));
        COMsgbox.newMsgBoxList.Add(new MsgBox("警告", "确定要清空全部剧情进度吗？", SystemFunctionType.clearSlot, false));
        // A box still waiting in the queue already counts as on, before any frame has shown it.
        Assert.True(COMsgbox.IsMsgBoxOn);
        Player.RunFrame();
        Assert.True(COMsgbox.IsMsgBoxOn);
        Assert.Single(COMsgbox.newMsgBoxList);
        box.ClickChoice(1);
        // The box stays on after the first answer because the clear box is still queued. The next
        // frame shows that box, and answering it with button 2 adds no order.
        Assert.True(COMsgbox.IsMsgBoxOn);
        Assert.Single(GameSlot.systemOrderFunctionList);
        Assert.Equal(SystemFunctionType.loadSlot, GameSlot.systemOrderFunctionList[0].funType);
        Assert.Equal(3, GameSlot.systemOrderFunctionList[0].coef[0]);

        Player.RunFrame();
        Assert.True(COMsgbox.IsMsgBoxOn);
        box.ClickChoice(2);
        Assert.False(COMsgbox.IsMsgBoxOn);
        Assert.Single(GameSlot.systemOrderFunctionList);
    }
}
