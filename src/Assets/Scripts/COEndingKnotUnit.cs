/*
 * Turns a click on an ending-tree node into a confirmation box that can start the story from that
 * knot. InitData must run before any click, because the volume and ending numbers are parsed from
 * the GameObject's name. The click handler checks the scene state and zoom, then test-mode gating,
 * then picks a message box by the knot's ending type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COEndingKnotUnit : MonoBehaviour
{
    /// <summary>
    /// Filled by InitData from the name; index 0 is read as the volume and index 1 as the ending,
    /// both 1-based.
    /// </summary>
    private List<int> v = new List<int>();
    // Start is called before the first frame update
    void Start()
    {
        base.GetComponent<Button>().onClick.AddListener(TryStartGameFromKnot);
    }

    public void InitData()
    {
        v = MyStrFunc.GetSplitIntByChar(name,'#');
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// If v holds fewer than two entries, for example because InitData was never called, the first
    /// two reads throw. Clicks are ignored unless the ending list is showing and not zoomed out.
    /// </summary>
    public void TryStartGameFromKnot()
    {
        int volume = v[0];
        int ending = v[1];

        if(GameStatus.CurrentSceneState == SceneState.endinglist && !COZoomingEndingTree.IsEndingListZoomOut)
        {
            // In test mode, a knot outside the open list is refused unless it is in the
            // date-limited free list and today is inside that free window; both conditions must
            // hold.
            if(MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(volume,ending)))
            {
                if (!MapDataLib.mdTestSetting.dateLimitFreeKnotsList.Contains(new Vector2Int(volume, ending)) || !MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree())
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["knot_not_in_free_mode"].ToString(), SystemFunctionType.none, false));
                    return;
                }
            }
            // Types 1 to 3 ask to rewatch, type 4 offers a start from the knot's beginning, and
            // any other value offers two choices: start from the beginning or from the switch
            // mission.
            if(MapDataLib.storyKnots.endingType[volume - 1][ending - 1] >= 1 && MapDataLib.storyKnots.endingType[volume - 1][ending - 1] <= 3)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[volume - 1][ending - 1], SentenceBank.pack.sentences["isReWatchEnding"].ToString(), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[2] { volume, ending }), false));
            }
            else if(MapDataLib.storyKnots.endingType[volume - 1][ending - 1] == 4)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[volume - 1][ending - 1], SentenceBank.pack.sentences["startFromKnotBegin"].ToString(), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[2] { volume, ending }), false));
            }
            else
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[volume - 1][ending - 1], SentenceBank.pack.sentences["startFromKnotBegin"].ToString(), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[2] { volume, ending }), SentenceBank.pack.sentences["startFromKnotSwitch"].ToString(), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnotAtSwitchMission, new int[2] { volume, ending })));
            }
            
        }
    }
}
