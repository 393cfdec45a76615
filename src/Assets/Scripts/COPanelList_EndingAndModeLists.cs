/*
 * Drives the menu screens around the story: the ending list (a zoomable, pannable tree of story
 * knots), its more-info panel, the mode list and the other-function list, plus the transitions
 * between the ending list and play. Most public entry points check GameStatus.CurrentSceneState,
 * stop any running coroutine of the same open/close pair and start the matching one by name, so a
 * repeated or opposite tap replaces the animation instead of stacking it. Each animation eases or
 * slides transforms frame by frame with Time.deltaTime, then snaps to exact end values.
 * endingTreeTargetPositionBeforeZoom carries the tree's pan position across closing, reopening and
 * zooming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{

    /// <summary>
    /// Asks before starting play from a story knot by queuing a message box; nothing starts here.
    /// It acts only on the ending list at normal zoom. The confirm buttons carry
    /// SystemOrderFunctionUnit entries with the decoded pair { tId, lId }.
    /// </summary>
    public void TryStartGameFromKnot(int TimeLineIdX100PluslargeKnotId) {
        // The argument packs two ids as timeline * 100 + knot, so the knot part must stay below
        // 100. For example, 305 gives tId = 3 and lId = 5.
        int tId = TimeLineIdX100PluslargeKnotId / 100;
        int lId = TimeLineIdX100PluslargeKnotId % 100;
        if (GameStatus.CurrentSceneState == SceneState.endinglist && !COZoomingEndingTree.IsEndingListZoomOut) {
            // In test mode, a knot missing from openStoryKnotList gets only an error box, and no
            // start action is offered.
            if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(tId, lId))) {
                COMsgbox.newMsgBoxList.Add(new MsgBox(
                    SentenceBank.pack.sentences["error"].ToString(),
                    SentenceBank.pack.sentences["knot_not_in_free_mode"].ToString(), SystemFunctionType.none, false)
                    );
            } else if (MapDataLib.storyKnots.endingType[tId - 1][lId - 1] >= 1 && MapDataLib.storyKnots.endingType[tId - 1][lId - 1] <= 3) {
                COMsgbox.newMsgBoxList.Add(new MsgBox(
                    MapDataLib.storyKnots.title[tId - 1][lId - 1],
                    SentenceBank.pack.sentences["isReWatchEnding"].ToString(),
                    new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[2] { tId, lId }),
                    false
                    ));
            } else if (MapDataLib.storyKnots.endingType[tId - 1][lId - 1] == 4) {
                COMsgbox.newMsgBoxList.Add(new MsgBox(
                    MapDataLib.storyKnots.title[tId - 1][lId - 1],
                    SentenceBank.pack.sentences["startFromKnotBegin"].ToString(),
                    new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[2] { tId, lId }),
                    false
                    ));
            } else {
                // This MsgBox overload takes two labelled actions, and both act on the same knot
                // pair.
                COMsgbox.newMsgBoxList.Add(new MsgBox(
                    MapDataLib.storyKnots.title[tId - 1][lId - 1], SentenceBank.pack.sentences["startFromKnotBegin"].ToString(),
                    new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[2] { tId, lId }),
                    SentenceBank.pack.sentences["startFromKnotSwitch"].ToString(),
                    new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnotAtSwitchMission, new int[2] { tId, lId })
                    ));
            }

        }
    }
    /// <summary>
    /// Resets the slot, loads the stored slot data for the chosen knot, jumps the story there, and
    /// then plays the curtain transition into play.
    /// </summary>
    private void StartGameFromKnot(int timeLineId, int largeKnotId) {
        GameSlot.InitData();
        GameSlot.dataBag.LoadStoryOfficialSlot(timeLineId, largeKnotId);
        GameSlot.StoryJumpTo(timeLineId, largeKnotId, 1, true);
        StopCoroutine("FromEndingListToPlayingIn");
        StartCoroutine(FromEndingListToPlayingIn());
    }
    /// <summary>
    /// Same as StartGameFromKnot, except the story is jumped with StoryJumpToAndSkipToSwitchMission
    /// instead of StoryJumpTo.
    /// </summary>
    private void StartGameFromKnotAtSwitchMission(int timeLineId, int largeKnotId) {
        GameSlot.InitData();
        GameSlot.dataBag.LoadStoryOfficialSlot(timeLineId, largeKnotId);
        GameSlot.StoryJumpToAndSkipToSwitchMission(timeLineId, largeKnotId, 1, 1);
        StopCoroutine("FromEndingListToPlayingIn");
        StartCoroutine(FromEndingListToPlayingIn());
    }
    /// <summary>
    /// Switches from the ending list into story play behind a black curtain. The game state and
    /// playing UI are set up first. The curtain then fades in over about one second, the panels are
    /// swapped while it is opaque, and it fades out again.
    /// </summary>
    IEnumerator FromEndingListToPlayingIn() {
        GameStatus.canControl = false;
        GameStatus.CurrentSceneState = SceneState.playing;
        GameStatus.CurrentPlayMode = PlayMode.story;
        ResetPlayingUIUnits();
        // Scene state and play mode are set before these calls, so ResetPlayingUIUnits takes its
        // story branch.
        StartGameAndStartNewSentence();
        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();
        // StartGameAndStartNewSentence may have moved the scene state away from playing. Control
        // is given back only if the scene is still in play.
        if (GameStatus.CurrentSceneState == SceneState.playing) {
            GameStatus.canControl = true;
        }
        // The curtain starts transparent at full scale, and alpha then climbs by deltaTime each
        // frame until it passes 1.
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(1, 1, 1);
        float t = 0;
        while (t <= 1) {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
            t += Time.deltaTime;
        }
        imageCurtain.color = new Color(0, 0, 0, 1);
        // While the curtain is opaque, play is shown at the origin. The ending list drops to y =
        // -960, and it and the title are hidden by setting x-scale to 0.
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1, 1, 1);
        endingList.transform.localPosition = new Vector3(0, -960, 0);
        endingList.transform.localScale = new Vector3(0, 1, 1);
        title.transform.localPosition = new Vector3(0, 0, 0);
        title.transform.localScale = new Vector3(0, 1, 1);
        t = 1;
        while (t >= 0) {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
            t -= Time.deltaTime;
        }
        imageCurtain.color = new Color(0, 0, 0, 0);
        // Collapsing the curtain's scale after the fade hides it entirely. Clearing
        // isSystemOrderFunctionOn comes last, once the whole transition has finished.
        curtain.transform.localScale = new Vector3(0, 1, 1);
        GameSlot.isSystemOrderFunctionOn = false;
    }






    /// <summary>
    /// Leaves play for the ending list. It uploads the level, saves storyCompleteState to
    /// PlayerPrefs, and pre-pans the tree so the current knot sits near the centre before the
    /// animation starts.
    /// </summary>
    public void FromPlayingToEndingList() {
        GameSlot.UploadLevelToTapDB();
        PlayerPrefs.SetString("storyCompleteState", GameSlot.storyCompleteState.DataStr);

        // This maps the current timeline/knot pair to a global knot id, which indexes knotsCord
        // from 1.
        int knotId = MapDataLib.storyKnots.id[GameSlot.current_mss.timeLineId - 1][GameSlot.current_mss.knotId - 1];
        Vector3 knotCord = MapDataCord.knotsCord[knotId - 1];
        Debug.Log("knotCord = " + knotCord);
        // The tree is moved opposite to the knot's coordinates to centre it, clamped to ±1073 in x
        // and ±1920 in y. For example, a knot at (1500, -200) gives x = -1500 clamped to -1073,
        // and y = 200.
        float x = Mathf.Max(-1073, Mathf.Min(1073, -knotCord.x));
        float y = Mathf.Max(-1920, Mathf.Min(1920, -knotCord.y));
        endingTreeTargetPositionBeforeZoom = new Vector3(x, y, 0);
        Debug.Log("endingTreeTargetPositionBeforeZoom = " + endingTreeTargetPositionBeforeZoom);
        zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
        StopCoroutine("FromPlayingToEndingListCR");
        StartCoroutine("FromPlayingToEndingListCR");
    }
    /// <summary>
    /// Runs the curtain, shrinks the story paragraph back to zero over about one second, and then
    /// swaps to the ending-list layout.
    /// </summary>
    IEnumerator FromPlayingToEndingListCR() {
        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", 1);
        for (float t = 0; t <= 1; t += Time.deltaTime) {
            storyParagraphBackBack.transform.localScale = new Vector3(1 - t, 1 - t, 1f);
            yield return 0;
        }
        storyParagraphBackBack.transform.localScale = new Vector3(0f, 0f, 1f);

        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(0, 1, 1);
        endingList.transform.localPosition = new Vector3(0, 0, 0);
        endingList.transform.localScale = new Vector3(1, 1, 1);
        title.transform.localPosition = new Vector3(0, 960, 0);
        title.transform.localScale = new Vector3(1, 1, 1);
        endingListTitle.transform.localScale = new Vector3(1, 1, 1);
        endingListExitBtn.transform.localScale = new Vector3(1, 1, 1);
        // currentStoryState records that the story was being played, while the scene itself moves
        // to the ending list.
        GameSlot.currentStoryState = SceneState.playing;
        GameStatus.CurrentSceneState = SceneState.endinglist;
        // When at most one ending has been collected, a warning box is queued. It is the only
        // MsgBox in this code whose final flag is true.
        if (GameSlot.EndingGotCount <= 1) {
            COMsgbox.newMsgBoxList.Add(new MsgBox(
                SentenceBank.pack.sentences["knot_first_ending_warning_tile"].ToString(),
                SentenceBank.pack.sentences["knot_first_ending_warning_desc"].ToString(), SystemFunctionType.none, true)
                );
        }
    }
    /// <summary>
    /// Opens the ending list from the title only. The tree is restored to the pan position saved
    /// the last time it was closed or zoomed.
    /// </summary>
    public void OpenEndingList() {
        // Every animation here advances by Time.deltaTime, which is scaled by timeScale. If the
        // game was paused at 0, the loops would never move or finish, so timeScale is reset to 1.
        Time.timeScale = 1;
        if (GameStatus.CurrentSceneState == SceneState.title) {
            zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
            StopCoroutine("OpenEndingListCR");
            StopCoroutine("CloseEndingListCR");
            StartCoroutine("OpenEndingListCR");
        }
    }
    /// <summary>
    /// The list is shown in two phases. First the title and list are pushed upward with growing
    /// speed: each frame moves deltaTime * 2000 * t, so over one second this adds up to about 1000
    /// units. Then they ease to their resting places while the header and exit button grow back to
    /// full size.
    /// </summary>
    IEnumerator OpenEndingListCR() {
        GameStatus.CurrentSceneState = SceneState.endinglist;
        endingList.GetComponent<COEndingList>().CreateALotOfBubble();       
        endingListTitle.transform.localScale = new Vector3(0, 0, 1);
        endingListExitBtn.transform.localScale = new Vector3(0, 0, 1);
        for (float t = 0; t <= 1f; t += Time.deltaTime) {
            title.transform.localPosition += new Vector3(0, Time.deltaTime * 2000 * t, 0);
            endingList.transform.localPosition += new Vector3(0, Time.deltaTime * 2000 * t, 0);
            yield return 0;
        }
        for (float t = 0; t <= 1f; t += Time.deltaTime) {
            // The lerp factor 5 * deltaTime, capped at 1, covers a fixed share of the remaining
            // distance each frame. At 60 fps that is about 8%, and the final assignments below
            // remove what is left.
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0, 960, 0), Mathf.Min(1, 5 * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0, 0, 0), Mathf.Min(1, 5 * Time.deltaTime));
            endingListTitle.transform.localScale = Vector3.Lerp(endingListTitle.transform.localScale, new Vector3(1, 1, 1), Mathf.Min(1, 10 * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, new Vector3(1, 1, 1), Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        title.transform.localPosition = new Vector3(0, 960, 0);
        endingList.transform.localPosition = new Vector3(0, 0, 0);
        endingListTitle.transform.localScale = new Vector3(1, 1, 1);
        endingListExitBtn.transform.localScale = new Vector3(1, 1, 1);
    }
    /// <summary>
    /// Closing is ignored while the tree is zoomed out, so the list can only close at normal zoom.
    /// </summary>
    public void CloseEndingList() {
        if (GameStatus.CurrentSceneState == SceneState.endinglist && COZoomingEndingTree.IsEndingListZoomOut == false) {
            StopCoroutine("OpenEndingListCR");
            StopCoroutine("CloseEndingListCR");
            StartCoroutine("CloseEndingListCR");
        }
    }
    /// <summary>
    /// The scene state becomes title at once. The tree's current pan is saved so that
    /// OpenEndingList can restore it.
    /// </summary>
    IEnumerator CloseEndingListCR() {
        GameStatus.CurrentSceneState = SceneState.title;
        endingTreeTargetPositionBeforeZoom = zoomingEndingTree.transform.localPosition;
        endingListTitle.transform.localScale = new Vector3(1,1, 1);
        endingListExitBtn.transform.localScale = new Vector3( 1, 1, 1);
        // For half a second the header and exit button shrink while the title and list slide back.
        // A further second lets the slide settle, and then every value snaps.
        for (float t = 0; t <= 0.5f; t += Time.deltaTime) {
            endingListTitle.transform.localScale = Vector3.Lerp(endingListTitle.transform.localScale, new Vector3(0, 0, 1), Mathf.Min(1, 10 * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, new Vector3(0, 0, 1), Mathf.Min(1, 10 * Time.deltaTime));
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0, 0, 0), Mathf.Min(1, 8 * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0, -960, 0), Mathf.Min(1, 8 * Time.deltaTime));
            yield return 0;
        }
        for (float t = 0; t <= 1f; t += Time.deltaTime) {
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0, 0, 0), Mathf.Min(1, 8 * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0, -960, 0), Mathf.Min(1, 8 * Time.deltaTime));
            yield return 0;
        }
        title.transform.localPosition = new Vector3(0, 0, 0);
        endingList.transform.localPosition = new Vector3(0, -960, 0);
        endingListTitle.transform.localScale = new Vector3(0, 0, 1);
        endingListExitBtn.transform.localScale = new Vector3(0, 0, 1);
    }

    /// <summary>
    /// The more-info panel opens only from the ending list at normal zoom.
    /// </summary>
    public void OpenEndingListMoreInfoPanel() {
        if (GameStatus.CurrentSceneState == SceneState.endinglist && COZoomingEndingTree.IsEndingListZoomOut == false) {
            StopCoroutine("OpenEndingListMoreInfoPanelCR");
            StopCoroutine("CloseEndingListMoreInfoPanelCR");
            StartCoroutine("OpenEndingListMoreInfoPanelCR");
        }
    }
    IEnumerator OpenEndingListMoreInfoPanelCR() {
        GameStatus.CurrentSceneState = SceneState.endinglist_moreinfo;
        // Raises the static statisticsChanged flag on COEndingList each time the panel opens.
        COEndingList.statisticsChanged = true;
        endingListMoreInfo.transform.localScale = new Vector3(0, 0, 1);
        endingListMoreInfo.transform.localPosition = endingListMoreInfoStartPosition;
        // The lerp here uses a fixed 0.4 per frame, so speed depends on frame rate: after n frames
        // a share of 0.6^n of the distance is left. Ten frames leave about 0.6%.
        for (float t = 0; t <= 0.5f; t += Time.deltaTime) {
            endingListMoreInfo.transform.localPosition = Vector3.Lerp(endingListMoreInfo.transform.localPosition, new Vector3(0, -100, 0), 0.4f);
            endingListMoreInfo.transform.localScale = Vector3.Lerp(endingListMoreInfo.transform.localScale, new Vector3(1, 1, 1), 0.4f);
            yield return 0;
        }
        endingListMoreInfo.transform.localPosition = new Vector3(0, -100, 0);
        endingListMoreInfo.transform.localScale = new Vector3(1, 1, 1);
    }
    public void CloseEndingListMoreInfoPanel() {
        if (GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo) {
            StopCoroutine("OpenEndingListMoreInfoPanelCR");
            StopCoroutine("CloseEndingListMoreInfoPanelCR");
            StartCoroutine("CloseEndingListMoreInfoPanelCR");
        }
    }
    /// <summary>
    /// Mirrors the opening coroutine. The panel is first snapped to its open pose, then eased back
    /// to its start position and zero scale, with t counting down from 0.5.
    /// </summary>
    IEnumerator CloseEndingListMoreInfoPanelCR() {
        GameStatus.CurrentSceneState = SceneState.endinglist;
        endingListMoreInfo.transform.localPosition = new Vector3(0, -100, 0);
        endingListMoreInfo.transform.localScale = new Vector3(1, 1, 1);
        for (float t = 0.5f; t >= 0; t -= Time.deltaTime) {
            endingListMoreInfo.transform.localPosition = Vector3.Lerp(endingListMoreInfo.transform.localPosition, endingListMoreInfoStartPosition, 0.4f);
            endingListMoreInfo.transform.localScale = Vector3.Lerp(endingListMoreInfo.transform.localScale, new Vector3(0, 0, 1), 0.4f);
            yield return 0;
        }
        endingListMoreInfo.transform.localPosition = endingListMoreInfoStartPosition;
        endingListMoreInfo.transform.localScale = new Vector3(0, 0, 1);
    }

    /// <summary>
    /// Only queues a "404" box holding the unopened_function sentence.
    /// </summary>
    public void OpenUnlockEventPanel() {
        COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["unopened_function"].ToString(), SystemFunctionType.none, false));
    }

    /// <summary>
    /// Counts the tree as zoomed out when its x-scale is at or below 0.9. The zoom coroutines drive
    /// the scale between 0.2 and 1, so the threshold sits near the zoomed-in end.
    /// </summary>
    private bool IsEndingListZoomOut {
        get {
            if (zoomingEndingTree.transform.localScale.x > 0.9f) {
                return false;
            } else {
                return true;
            }
        }
    }
    /// <summary>
    /// Detects a pinch on the ending list. When a second finger touches down, both touches and
    /// their distance are stored and the gesture is armed. When either finger later moves or lifts,
    /// the current distance is compared with the stored one.
    /// </summary>
    private void CheckMobileZoomingEndingList() {
        if (GameStatus.CurrentSceneState == SceneState.endinglist) {
            if (Input.touchCount >= 2) {
                if (Input.touches[1].phase == TouchPhase.Began) {
                    // Assumes startTouchInEndingList holds at least two entries.
                    startTouchInEndingList[0] = Input.touches[0];
                    startTouchInEndingList[1] = Input.touches[1];
                    startTouchDistanceInEndingList = Vector2.Distance(startTouchInEndingList[0].position, startTouchInEndingList[1].position);
                    IsTouchedInEndingList = true;
                } else if ((Input.touches[0].phase == TouchPhase.Moved ||
                    Input.touches[0].phase == TouchPhase.Ended ||
                    Input.touches[0].phase == TouchPhase.Canceled ||
                    Input.touches[1].phase == TouchPhase.Moved ||
                    Input.touches[1].phase == TouchPhase.Ended ||
                    Input.touches[1].phase == TouchPhase.Canceled) && IsTouchedInEndingList == true) {                    
                    // The zoom thresholds are half and double the starting distance. From a 400 px
                    // start, a pinch below 200 px zooms out and a spread past 800 px zooms in.
                    if (Vector2.Distance(Input.touches[0].position, Input.touches[1].position) < startTouchDistanceInEndingList * 0.5f) {
                        if (COZoomingEndingTree.IsEndingListZoomOut == false) {
                            StopCoroutine("ZoomInCR");
                            StopCoroutine("ZoomOutCR");
                            StartCoroutine("ZoomOutCR");
                            // The gesture is disarmed after it triggers, so one pinch causes at
                            // most one zoom. A new pinch needs the second finger placed again.
                            IsTouchedInEndingList = false;
                        }
                    } else if (Vector2.Distance(Input.touches[0].position, Input.touches[1].position) > startTouchDistanceInEndingList * 2f) {
                        if (COZoomingEndingTree.IsEndingListZoomOut == true) {
                            StopCoroutine("ZoomInCR");
                            StopCoroutine("ZoomOutCR");
                            StartCoroutine("ZoomInCR");
                            IsTouchedInEndingList = false;
                        }
                    }
                }
            } else {
                // If fewer than two touches remain, the gesture is disarmed, so lifting a finger
                // without crossing either threshold does nothing.
                IsTouchedInEndingList = false;
            }
        }
    }
    /// <summary>
    /// Toggles between the two zoom levels using the zoom state read from COZoomingEndingTree.
    /// </summary>
    public void ZoomEndingList() {
        if (COZoomingEndingTree.IsEndingListZoomOut == true) {
            StopCoroutine("ZoomInCR");
            StopCoroutine("ZoomOutCR");
            StartCoroutine("ZoomInCR");
        } else {
            StopCoroutine("ZoomInCR");
            StopCoroutine("ZoomOutCR");
            StartCoroutine("ZoomOutCR");
        }
    }
    /// <summary>
    /// Saves the current pan first, so ZoomInCR can return the tree to exactly where the user was
    /// looking.
    /// </summary>
    IEnumerator ZoomOutCR() {
        endingTreeTargetPositionBeforeZoom = zoomingEndingTree.transform.localPosition;
        Debug.Log(endingTreeTargetPositionBeforeZoom);
        // Over 0.6 s, with a per-frame factor of 15 * deltaTime capped at 1, the tree centres and
        // shrinks to 0.2. The more-info button also shifts 200 units left and the exit button
        // disappears, and then all four values snap.
        for (float t = 0; t <= 0.6f; t += Time.deltaTime) {
            zoomingEndingTree.transform.localPosition = Vector3.Lerp(zoomingEndingTree.transform.localPosition, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            zoomingEndingTree.transform.localScale = Vector3.Lerp(zoomingEndingTree.transform.localScale, Vector3.one * 0.2f, Mathf.Min(1, 15 * Time.deltaTime));
            endingListMoreInfoBtn.transform.localPosition = Vector3.Lerp(endingListMoreInfoBtn.transform.localPosition, endingListMoreInfoBtnPositionBeforeZoom + new Vector3(-200, 0, 0), Mathf.Min(1, 15 * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        endingListExitBtn.transform.localScale = Vector3.zero;
        zoomingEndingTree.transform.localPosition = Vector3.zero;
        zoomingEndingTree.transform.localScale = Vector3.one * 0.2f;
        endingListMoreInfoBtn.transform.localPosition = endingListMoreInfoBtnPositionBeforeZoom + new Vector3(-200, 0, 0);
    }
    /// <summary>
    /// Reverses ZoomOutCR. The tree returns to the saved pan at scale 1, the more-info button goes
    /// back to its stored position and the exit button reappears.
    /// </summary>
    IEnumerator ZoomInCR() {
        for (float t = 0; t <= 0.6f; t += Time.deltaTime) {
            zoomingEndingTree.transform.localPosition = Vector3.Lerp(zoomingEndingTree.transform.localPosition, endingTreeTargetPositionBeforeZoom, Mathf.Min(1, 15 * Time.deltaTime));
            zoomingEndingTree.transform.localScale = Vector3.Lerp(zoomingEndingTree.transform.localScale, Vector3.one * 1f, Mathf.Min(1, 15 * Time.deltaTime));
            endingListMoreInfoBtn.transform.localPosition = Vector3.Lerp(endingListMoreInfoBtn.transform.localPosition, endingListMoreInfoBtnPositionBeforeZoom, Mathf.Min(1, 15 * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, Vector3.one, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        endingListExitBtn.transform.localScale = Vector3.one;
        zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
        zoomingEndingTree.transform.localScale = Vector3.one;
        endingListMoreInfoBtn.transform.localPosition = endingListMoreInfoBtnPositionBeforeZoom;
    }
    /// <summary>
    /// Sets which playing panels are visible for the current play mode, hiding panels by scaling
    /// them to zero. Bubbles are cleared and the read-mode label refreshed in every mode. A mode
    /// other than these three gets only those shared steps.
    /// </summary>
    void ResetPlayingUIUnits() {
        ClearAllBubble();
        GameSlot.isHidingPanel = true;
        btnReadModeText.text = GameSlot.ReadModeStr;
        if (GameStatus.CurrentPlayMode == PlayMode.story) {
            playingPanelMission.transform.localScale = Vector3.one;
            playingPanelItemCell.transform.localScale = Vector3.one;
            playingPanelBagInfo.transform.localScale = Vector3.one;
            playingPanelPausePanel.transform.localScale = Vector3.one;
            // In story mode, the mission and item-cell panels are visible but start at their hide
            // positions.
            playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
            playingPanelAbyssFight.transform.localScale = Vector3.zero;
            pause_panel_abyss.transform.localScale = Vector3.zero;
            abyssFightUISettingArea.transform.localScale = Vector3.zero;
        } else if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
            playingPanelMission.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localScale = Vector3.one;
            playingPanelBagInfo.transform.localScale = Vector3.one;
            playingPanelPausePanel.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
            playingPanelAbyssFight.transform.localScale = Vector3.one;
            pause_panel_abyss.transform.localScale = Vector3.one;
            abyssFightUISettingArea.transform.localScale = Vector3.zero;
        } else if (GameStatus.CurrentPlayMode == PlayMode.abyss_setting) {
            playingPanelMission.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localScale = Vector3.zero;
            playingPanelBagInfo.transform.localScale = Vector3.zero;
            playingPanelPausePanel.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
            playingPanelAbyssFight.transform.localScale = Vector3.one;
            pause_panel_abyss.transform.localScale = Vector3.zero;
            abyss_countDown_skip.transform.localScale = Vector3.zero;
            abyssFightUISettingArea.transform.localScale = Vector3.one;
        }
    }


    /// <summary>
    /// Opens only from the title when no message box is showing. The state changes before the
    /// animation, so a second tap is ignored while it plays.
    /// </summary>
    public void OpenModeList() {
        Time.timeScale = 1;
        if (GameStatus.CurrentSceneState == SceneState.title && COMsgbox.IsMsgBoxOn == false) {
            GameStatus.CurrentSceneState = SceneState.title_modeList;
            StopCoroutine("CloseModeListCR");
            StopCoroutine("OpenModeListCR");
            StartCoroutine("OpenModeListCR");
        }
    }
    /// <summary>
    /// Assumes otherModePanelHidePosition and otherModePanelShowPosition each have an entry for
    /// every otherModePanel; index a - 1 pairs them. Panels jump to their hidden places, then ease
    /// out while the exit backdrop grows.
    /// </summary>
    IEnumerator OpenModeListCR() {
        otherModeExitBack.transform.localScale = Vector3.zero;
        for (int a = 1; a <= otherModePanel.Count; a++) {
            otherModePanel[a - 1].transform.localPosition = otherModePanelHidePosition[a - 1];
        }
        for (float t = 0; t <= 0.6f; t += Time.deltaTime) {
            otherModeExitBack.transform.localScale = Vector3.Lerp(otherModeExitBack.transform.localScale, Vector3.one, Mathf.Min(1, Time.deltaTime * 12));
            for (int a = 1; a <= otherModePanel.Count; a++) {
                otherModePanel[a - 1].transform.localPosition = Vector3.Lerp(otherModePanel[a - 1].transform.localPosition, otherModePanelShowPosition[a - 1], Mathf.Min(1, Time.deltaTime * 15));

            }
            yield return 0;
        }
        otherModeExitBack.transform.localScale = Vector3.one;
        for (int a = 1; a <= otherModePanel.Count; a++) {
            otherModePanel[a - 1].transform.localPosition = otherModePanelShowPosition[a - 1];
        }
    }
    /// <summary>
    /// The state returns to title as soon as the close starts, so the title takes input again while
    /// the panels are still sliding away.
    /// </summary>
    public void CloseModeList() {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList) {
            StopCoroutine("OpenModeListCR");
            StopCoroutine("CloseModeListCR"); 
            StartCoroutine("CloseModeListCR");
            GameStatus.CurrentSceneState = SceneState.title;
        }
    }
    IEnumerator CloseModeListCR() {
        otherModeExitBack.transform.localScale = Vector3.one;
        for (int a = 1; a <= otherModePanel.Count; a++) {
            otherModePanel[a - 1].transform.localPosition = otherModePanelShowPosition[a - 1];
        }
        for (float t = 0; t <= 0.6f; t += Time.deltaTime) {
            otherModeExitBack.transform.localScale = Vector3.Lerp(otherModeExitBack.transform.localScale, Vector3.zero, Mathf.Min(1, Time.deltaTime * 12));
            for (int a = 1; a <= otherModePanel.Count; a++) {
                otherModePanel[a - 1].transform.localPosition = Vector3.Lerp(otherModePanel[a - 1].transform.localPosition, otherModePanelHidePosition[a - 1], Mathf.Min(1, Time.deltaTime * 15));
            }
            yield return 0;
        }
        otherModeExitBack.transform.localScale = Vector3.zero;
        for (int a = 1; a <= otherModePanel.Count; a++) {
            otherModePanel[a - 1].transform.localPosition = otherModePanelHidePosition[a - 1];
        }
    }
    /// <summary>
    /// Like OpenWifiPartyMode, this acts only in the mode list with no box open, and it only queues
    /// the unopened_function notice.
    /// </summary>
    public void OpenWifiContestMode() {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList && COMsgbox.IsMsgBoxOn == false) {
            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["unopened_function"].ToString(), SystemFunctionType.none, false));
        }
    }

    public void OpenWifiPartyMode() {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList && COMsgbox.IsMsgBoxOn == false) {
            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["unopened_function"].ToString(), SystemFunctionType.none, false));
        }
    }

    /// <summary>
    /// Opens only from the title; timeScale is reset to 1 so the deltaTime-driven slides can run.
    /// </summary>
    public void OpenOtherFunctionList() {
        Time.timeScale = 1;
        if (GameStatus.CurrentSceneState == SceneState.title) {
            GameStatus.CurrentSceneState = SceneState.title_other_function;
            StopCoroutine("CloseOtherFunctionListCR");
            StopCoroutine("OpenOtherFunctionListCR");
            StartCoroutine("OpenOtherFunctionListCR");
        }
    }
    /// <summary>
    /// Uses linear slides rather than easing, in two sequential 0.6 s phases: first the cat button
    /// leaves, then the function panel arrives. The fraction t / 0.6 is at most 1 inside the loop,
    /// so at t = 0.3 an element sits halfway.
    /// </summary>
    IEnumerator OpenOtherFunctionListCR() {


        btn_otherModeList.transform.localPosition = catShowPosition;
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;

        float t = 0;
        while (t <= 0.600f) {
            btn_otherModeList.transform.localPosition = catShowPosition + (catHidePosition - catShowPosition) * (t / 0.600f);
            yield return 0;
            t += Time.deltaTime;
        }
        btn_otherModeList.transform.localPosition = catHidePosition;

        t = 0;
        while (t <= 0.600f) {
            panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition + (otherFunctionPanelShowPosition - otherFunctionPanelHidePosition) * (t / 0.600f);
            yield return 0;
            t += Time.deltaTime;
        }
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelShowPosition;

    }
    /// <summary>
    /// Acts only in title_other_function. It stops both coroutines of the pair by name and starts
    /// the close, and it does not change the scene state itself.
    /// </summary>
    public void CloseOtherFunctionList() {
        if (GameStatus.CurrentSceneState == SceneState.title_other_function) {
            StopCoroutine("OpenOtherFunctionListCR");
            StopCoroutine("CloseOtherFunctionListCR"); 
            StartCoroutine("CloseOtherFunctionListCR");
        }
    }


}
