/*
 * Runs the per-frame UI checks of COPanelList, reading shared state on GameSlot and GameStatus and
 * showing or hiding objects through their transform scale rather than SetActive.
 * CheckSystemOrderList drains GameSlot.systemOrderFunctionList, a queue of requests from
 * elsewhere, taking at most one head entry per call and dispatching it to methods of this class.
 * CheckSystemOrderListOnTime times how long that queue stays non-empty. SwitchPlayingBack and
 * SwitchPlayingBackCR cross-fade the playing background to the layer given by
 * GameSlot.current_mss.scenePrefabSwitchInt[0]; UpdatePlayingBack does the same switch at once.
 * Key and mouse handlers give Escape navigation and debug shortcuts.
 */
using System.Collections;
using UnityEngine;

public partial class COPanelList : MonoBehaviour {
	/// <summary>
	/// Show-list layers are forced to full scale and hide-list layers to zero scale; scale is the
	/// only visibility switch, so an inactive GameObject in either list counts as an error. Each
	/// inactive one posts the same bullet, plays music page 15 and sets the scene state to
	/// loadingFailed; the loops do not stop at the first one.
	/// </summary>
	private void CheckLayerNotHide() {
		for (int i = 1; i <= checkLayerList_Show.Count; i++) {
			checkLayerList_Show[i - 1].transform.localScale = Vector3.one;
			if (!checkLayerList_Show[i - 1].activeSelf) {
				TextBullet.printErrorInfoBullet("重要图层被隐藏！！！");
				GameSound.NewMusicPage(15);
				GameStatus.CurrentSceneState = SceneState.loadingFailed;
			}
		}
		for (int i = 1; i <= checkLayerList_Hide.Count; i++) {
			checkLayerList_Hide[i - 1].transform.localScale = Vector3.zero;
			if (!checkLayerList_Hide[i - 1].activeSelf) {
				TextBullet.printErrorInfoBullet("重要图层被隐藏！！！");
				GameSound.NewMusicPage(15);
				GameStatus.CurrentSceneState = SceneState.loadingFailed;
			}
		}
	}

	private void CheckPanelBtnDisplay() {
		if (GameSlot.IsOpenDissolve) {
			btnDissolvePanel.transform.localScale = new Vector3(1, 1, 1);
		} else {
			// A zero x and y scale hides the button but keeps its layout slot and active state.
			btnDissolvePanel.transform.localScale = new Vector3(0, 0, 1);
		}
		// The auto-forge and auto-dissolve target level panels are shown only in the main play
		// mode.
		if (GameStatus.CurrentPlayMode == PlayMode.main) {
			autoForgeTargeLvPanel.transform.localScale = Vector3.one;
			autoDissolveTargetLvPanel.transform.localScale = Vector3.one;
		} else {
			autoForgeTargeLvPanel.transform.localScale = Vector3.zero;
			autoDissolveTargetLvPanel.transform.localScale = Vector3.zero;
		}
	}

	private void CheckUIHintDisplay() {
		// The speed hint shows whenever rush power is above 0.01, even at the default speed. With
		// missions pending, it shows a message that speeding is not possible instead.
		if (GameSlot.playerReadRushPower > 0.01f) {
			storyAccHint.transform.localScale = new Vector3(1, 1, 1);
			if (GameSlot.MissionListCount > 0) {
				readRushHintText.text = SentenceBank.pack.sentences["hint_cannot_speed_in_mission"].ToString();
			} else {
				readRushHintText.text = SentenceBank.pack.sentences["hint_speeding"].ToString();
			}
		} else {
			// Zero x-scale alone hides the hint.
			storyAccHint.transform.localScale = new Vector3(0, 1, 1);
			readRushHintText.text = "";
		}
		// Rush power above the default falls by 0.1 per second of scaled time and is clamped so it
		// never drops below the default. For example, power 1.0 with default 0.5 reaches 0.5 after
		// 5 seconds, at about 0.0017 per frame at 60 fps.
		if (GameSlot.playerReadRushPower > GameSlot.defaultReadSpeed) {
			GameSlot.playerReadRushPower -= Time.deltaTime * 0.1f;
			if (GameSlot.playerReadRushPower < GameSlot.defaultReadSpeed) {
				GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
			}
		}
		// When every function is locked, the lock hint shows and the four auto-forge titles are
		// blanked; autoForgeTitleText must hold at least 4 entries.
		if (GameSlot.current_mss.functionOpenState == MapStory.lockAllFunctionNum) {
			panelLockHint.transform.localScale = new Vector3(1, 1, 1);
			for (int i = 1; i <= 4; i++) {
				autoForgeTitleText[i - 1].text = "";
			}
		} else {
			panelLockHint.transform.localScale = new Vector3(0, 1, 1);
		}
		// The countdown shows only for sentence type 4 with a positive msAfterSentence, which also
		// keeps the division below from being by zero.
		if ((GameSlot.current_mss.sentenceType == 4) && (GameSlot.current_mss.msAfterSentence > 0)) {
			missionCountDownArea.transform.localScale = Vector3.one;
			// Bar width is the remaining fraction; the factor 1000 puts missionCompleteCheckCD on
			// the same scale as msAfterSentence. For example, CD 2.5 with msAfterSentence 5000
			// gives 2500 / 5000 = 0.5, a half-width bar.
			missionCountDownBar.transform.localScale = new Vector3(GameSlot.missionCompleteCheckCD * 1000 / GameSlot.current_mss.msAfterSentence, 1, 1);
			missionSkip.transform.localScale = Vector3.one;
			missionCountDownTimeText.text = MyStrFunc.GetRecordTimeByFloat(GameSlot.missionCompleteCheckCD);
		} else {
			missionCountDownArea.transform.localScale = Vector3.zero;
			missionSkip.transform.localScale = Vector3.zero;
		}
		if (GameStatus.CurrentSceneState == SceneState.playing) {
			btn_rush_reading.transform.localScale = Vector3.one;
		} else {
			btn_rush_reading.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Only acts in the playing_story state; in other states the exit button keeps whatever scale
	/// it last had.
	/// </summary>
	private void CheckEndingExitBtn() {
		if ((GameStatus.CurrentSceneState == SceneState.playing_story)) {
			if ((GameSlot.current_mss.CanReturnToEndingList)) {
				storyParaExitBtn.transform.localScale = Vector3.one;
			} else {
				storyParaExitBtn.transform.localScale = Vector3.zero;
			}
		}
	}

	private void CheckCombineModePanelDisplay() {
		// The combine button needs the feature to be open and the scene to be one of the four
		// playing states; otherwise it is hidden.
		if (GameSlot.IsOpenAdvanceCombine) {
			switch (GameStatus.CurrentSceneState) {
				case SceneState.playing:
				case SceneState.playing_chapter:
				case SceneState.playing_infopanel:
				case SceneState.playing_pause:
					btn_combine_panel.transform.localScale = Vector3.one; break;
				default: btn_combine_panel.transform.localScale = Vector3.zero; break;
			}
		} else {
			btn_combine_panel.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Enters the playing view first, then loads slot 0 into it.
	/// </summary>
	private void enterGameContent() {
		FromTitleToPlayingIn(true);
		TryLoadInSlot(0);
	}

	private void CheckEscapeBtn() {
		// Escape is ignored entirely while edit mode is on.
		if (isEditModeOn) { return; }

		// GetKeyUp is true only on the frame the key is released, so one press triggers one
		// action. Each handled case returns, so at most one action runs.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if (GameStatus.CurrentSceneState == SceneState.title) {
				Application.Quit();
				return;
			}
			if (GameStatus.CurrentSceneState == SceneState.playing) {
				if (GameStatus.CurrentPlayMode == PlayMode.main) {
					ClickPauseBtn();
					return;
				} else if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
					AbyssOpenHeroInfoPanel();
					return;
				}
			} else if ((GameStatus.CurrentSceneState == SceneState.playing_pause)) {
				if (GameStatus.CurrentPlayMode == PlayMode.main) {
					ClickPauseBtn();
					return;
				}
			} else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
				CloseInfoPanel();
				return;
			} else if (GameStatus.CurrentSceneState == SceneState.abyss_hero_info_check) {
				AbyssCloseHeroInfoPanel();
				return;
			} else if (GameStatus.CurrentSceneState == SceneState.endinglist) {
				CloseEndingList();
				return;
			} else if (GameStatus.CurrentSceneState == SceneState.abyss_choose) {
				ExitAbyssModeChooseList();
			}
		}
	}

	/// <summary>
	/// Debug shortcuts that act only on key or button release or press frames. F1 logs state and,
	/// depending on scene, grants abyss experience or queues a coin grant; F2 to F5 change abyss
	/// items, stages and records; digits 1 to 8 play forge sounds; right and middle mouse feed or
	/// clear GameSlot's cheat code list.
	/// </summary>
	private void Cheat() {
		if (Input.GetKeyUp(KeyCode.F1)) {
			Debug.Log(GameSlot.dataBag.DataXML);
			Debug.Log(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
			Debug.Log(GameSlot.abyssHeroLvList[0] + ":" + GameSlot.abyssHeroExpList[0]);
			Debug.Log(GameStatus.CurrentSceneState);
			Debug.Log(GameSlot.IsInHotWeather);
			if (GameStatus.CurrentSceneState == SceneState.playing) {
				if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
					// Adds 1000 experience only at abyss stage id 2 while playing.
					if (GameSlot.dataBag.currentAbyssStageId == 2) {
						GameSlot.dataBag.currentExpGot += 1000;
					}
				}

			} else if (GameStatus.CurrentSceneState == SceneState.positive_main) {
				// Queues a coin grant of type 100 with value 30 for COOtherFunction to pick up,
				// and flags the abyss heroes as changed.
				COOtherFunction.readyToAddCoinType = 100;
				COOtherFunction.readyToAddCoinValue = 30;
				COAbyss.abyssHeroChanged = true;
			}
		} else if (Input.GetKeyUp(KeyCode.F2)) {
			if (GameStatus.CurrentSceneState == SceneState.playing) {
				// Each entry of cheatCodeGiveItem is an x, y pair passed to AddNewItem;
				// abyssHasCheat2 records that it was used.
				for (int i = 1; i <= MapDataAbyss.cheatCodeGiveItem.Count; i++) {
					GameSlot.dataBag.AddNewItem(MapDataAbyss.cheatCodeGiveItem[i - 1].x, MapDataAbyss.cheatCodeGiveItem[i - 1].y);
				}
				GameSlot.abyssHasCheat2 = true;
			}
			Debug.Log(GameSlot.shop.DataBriefStr);
			Debug.Log(GameSlot.dataBag.currentAbyssStageId);
		} else if (Input.GetKeyUp(KeyCode.F3)) {
			AbyssNextStage();
			GameSlot.abyssHasCheat2 = true;
		} else if (Input.GetKeyUp(KeyCode.F4)) {
			if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list) {
				// Walks down from the end, dropping entries until 5 remain. For example, Count 8
				// removes indices 7, 6 and 5. A list of 5 or fewer is untouched.
				for (int i = GameSlot.abyssRecordList.Count; i >= 6; i--) {
					GameSlot.abyssRecordList.RemoveAt(i - 1);
				}
			}
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				GameSlot.dataBag.currentAbyssStageId--;
			}
		} else if (Input.GetKeyUp(KeyCode.F5)) {
			// Clears the abyss records and zeroes every hero level, then saves the abyss data
			// under the "abyssData2" key so the reset persists.
			GameSlot.abyssRecordList.Clear();
			for (int i = 1; i <= GameSlot.abyssHeroLvList.Count; i++) {
				GameSlot.abyssHeroLvList[i - 1] = 0;
			}
			PlayerPrefs.SetString("abyssData2", GameSlot.AbyssSlotDataStr);
			COAbyss.abyssHeroChanged = true;
			Debug.Log ("李小明还原了");
		}
		if (Input.GetKeyUp(KeyCode.Alpha1)) { GameSound.PlayForgeSound(1); }
		if (Input.GetKeyUp(KeyCode.Alpha2)) { GameSound.PlayForgeSound(2); }
		if (Input.GetKeyUp(KeyCode.Alpha3)) { GameSound.PlayForgeSound(3); }
		if (Input.GetKeyUp(KeyCode.Alpha4)) { GameSound.PlayForgeSound(4); }
		if (Input.GetKeyUp(KeyCode.Alpha5)) { GameSound.PlayForgeSound(5); }
		if (Input.GetKeyUp(KeyCode.Alpha6)) { GameSound.PlayForgeSound(6); }
		if (Input.GetKeyUp(KeyCode.Alpha7)) { GameSound.PlayForgeSound(7); }
		if (Input.GetKeyUp(KeyCode.Alpha8)) { GameSound.PlayForgeSound(8); }

		if (Input.GetMouseButtonDown(1)) {
			// Right clicks are sorted by corner relative to the point (270, 480): more than 100
			// left or right and more than 200 above or below. For example, a click at (100, 750)
			// gives -170 and +270, which is code 1. Clicks in the middle band add nothing.
			if ((Input.mousePosition.x - 270 < -100) && (Input.mousePosition.y - 480 > 200)) {
				Debug.Log("code 1");
				GameSlot.AddCheatCode(1);
			} else
			if ((Input.mousePosition.x - 270 > 100) && (Input.mousePosition.y - 480 > 200)) {
				Debug.Log("code 2");
				GameSlot.AddCheatCode(2);
			} else
			if ((Input.mousePosition.x - 270 < -100) && (Input.mousePosition.y - 480 < -200)) {
				Debug.Log("code 3");
				GameSlot.AddCheatCode(3);
			} else
			if ((Input.mousePosition.x - 270 > 100) && (Input.mousePosition.y - 480 < -200)) {
				Debug.Log("code 4");
				GameSlot.AddCheatCode(4);
			}
		}
		// Middle click clears the collected codes; in abyss pause it also restarts the abyss run.
		if (Input.GetMouseButtonDown(2)) {
			Debug.Log("cheat code cleared");
			GameSlot.cheatCodeList.Clear();
			if (GameStatus.CurrentSceneState == SceneState.playing_pause) {
				if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
					RestartAbyss();
				}
			}
		}
	}

	/// <summary>
	/// Handles only the head entry per call, so queued requests run one per frame in order.
	/// isSystemOrderFunctionOn is raised while an entry is handled and most branches lower it
	/// again; the entry is removed at the end.
	/// </summary>
	private void CheckSystemOrderList() {
		if (GameSlot.systemOrderFunctionList.Count > 0) {
			GameSlot.isSystemOrderFunctionOn = true;
			if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.clearSlot) {
				GameSlot.ClearStoryKnots(ClearStoryKnotsType.ManualClear);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.updateBagValues) {
				UpdateCurrentBagValue();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.autoDissolveUntilTargetLevel) {
				AutoDissolveUntilDisappear();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.autoDissolveUntileTargetLevel_instantly) {
				GameSlot.dissolveUntilTargetLv = true;
				Debug.Log("target lv =" + GameSlot.targetDissolveLv);
				TryDissolveToEndStep2();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.forceUpdateAllItemIcon) {
				bagCellBoardCanvas.UpdateItemCell();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.updateItemPanel) {
				UpdateCurrentItemValue(0);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.updateSlotBrief) {
				UpdateSaveLoadSlotBriefText();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.advancedCrystalDissolveWarning) {
				GameSlot.lastProtectDissolveWarned = false;
				Debug.Log("target lv =" + GameSlot.targetDissolveLv);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.forge) {
				// Forge, ConfirmThrowItem and the other parameterless actions run from the queue
				// so they happen at this point in the frame; parameters come from the entry's coef
				// array.
				Forge();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.confirmThrowItem) {
				ConfirmThrowItem();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.cellCoverProtect) {
				CellCoverProtect(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1]);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyssMonsterDropAfterTake) {
				// coef holds three values here plus a fixed true flag; the entry must carry at
				// least three coefficients.
				SystemDropNewItem(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1], GameSlot.systemOrderFunctionList[0].coef[2], true);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.showPlayingUIItemAndMission) {
				// Stopping by name before starting makes the coroutine restart from its beginning
				// instead of running twice; the same pattern is used for every coroutine below.
				StopCoroutine("ShowPlayingUIItemAndMissionCR");
				StartCoroutine("ShowPlayingUIItemAndMissionCR");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.hidePlayingUIItemAndMission) {
				StopCoroutine("HidePlayingUIItemAndMissionCR");
				StartCoroutine("HidePlayingUIItemAndMissionCR");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.clearAllBubble) {
				ClearAllBubble();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.closeInfoPanel) {
				CloseInfoPanel();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.skipStory) {
				// Keeps the manual-read setting in preIsManualReadState so it can be restored,
				// then speeds up game time. For example, a default read speed of 0.03 gives 0.5 /
				// 0.05 = 10 times normal speed; the 0.02 keeps the divisor positive at a zero
				// default.
				GameSlot.preIsManualReadState = GameSlot.isManualRead;
				GameSlot.isManualRead = false;
				Time.timeScale = 0.5f / (0.02f + GameSlot.defaultReadSpeed);
				ExitSpeedSkipCurtain.transform.localScale = Vector3.one;
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.removeExitSpeedSkipCurtain) {
				ExitSpeedSkipCurtain.transform.localScale = Vector3.zero;
				Debug.Log ("system call #42");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.removeExitSpeedSkipCurtain2) {
				ExitSpeedSkipCurtain.transform.localScale = Vector3.zero;
				Debug.Log ("system call #43");
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.fromPlayingToEndingList) {
				FromPlayingToEndingList();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.startNewAbyssGame) {
				StartNewAbyssGame(0);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyssNextStage) {
				AbyssNextStage();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.GetResultAndExitAbyss) {
				ExitAbyssAfterSaved();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.PauseAbyssAndReturnTitle) {
				PauseAbyssAndReturnTitle();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.UpdateAbyssBasicValue) {
				UpdateAbyssBasicValue();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.AbyssNextMonster) {
				Debug.Log ("打败了一个怪物，进入下一个怪物//被引用位置：无？");
				AbyssNextMonster();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.UpdateAbyssSettingText) {
				UpdateAbyssSettingText();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartNewAbyssGameWithLevelOne) {
				StartNewAbyssGame(1);
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.GiveUpAndExitAbyss) {
				GiveUpToExitAbyss();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.EnterAbyssModeChooseList) {
				EnterAbyssModeChooseList();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartSurvey) {
				StartSurvey();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.ContinueAbyssGame) {
				ContinueAbyssGame();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.EnterAbyssModeChooseList2) {
				EnterAbyssModeChooseList();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.PayToRefreshShopItems) {
				PayToRefreshShopItems();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.UpdateAbyssBuffsIcon) {
				UpdateAbyssBuffsIcon();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.restartAbyss) {
				RestartAbyss();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverToBasicItem) {
				// returnTargetOrderId and returnTargetPositionId are 1-based. The item's id is
				// replaced and its board position is marked as changed.
				GameSlot.dataBag.item[GameSlot.returnTargetOrderId - 1].id = GameSlot.returnToItemId;
				GameSlot.dataBag.boardHasChanged[GameSlot.returnTargetPositionId - 1] = true;
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverToCrystal) {
				GameSlot.dataBag.item[GameSlot.returnTargetOrderId - 1].id = GameSlot.returnToCrystalId;
				GameSlot.dataBag.boardHasChanged[GameSlot.returnTargetPositionId - 1] = true;
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.timelineIconChange) {
				// These branches only post a bullet or do nothing, and do not lower
				// isSystemOrderFunctionOn themselves; the entry is still removed below.
				TextBullet.printErrorInfoBullet("时间线图标变动");
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.showSpiritComputerScreenAnimation) {
				TextBullet.printErrorInfoBullet("精灵界标题出现");
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverMindAni_1
				|| GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverMindAni_2
				|| GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.stopChangeAni_1
				|| GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.stopChangeAni_2
			) {

			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.openLoadMenuInTitle) {
				OpenLoadMenuInTitle_step2();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.link_to_abyss_secret_club) {
				// Stores the day value from StdDay under "abyss_added_secret_group" before opening
				// the link.
				PlayerPrefs.SetInt("abyss_added_secret_group", MyMathf.StdDay());
				MyLinks.OpenSecretQQGroup();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.saveSlot) {
				GameSlot.SaveSlot(GameSlot.systemOrderFunctionList[0].coef[0]);
				UpdateSaveLoadSlotBriefText();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.loadSlot) {
				// Restarts the list-closing, pause-exit and curtain coroutines, then resets the
				// playing UI, loads the slot from coef[0] and starts a sentence. The board and bag
				// values are redrawn after the load, so they show the loaded data.
				StopCoroutine("CloseLoadListCR");
				StartCoroutine("CloseLoadListCR");
				StopCoroutine("ExitPausePlayingCR");
				StartCoroutine("ExitPausePlayingCR");
				StopCoroutine("CurtainLeafInOutInPlaying");
				StartCoroutine("CurtainLeafInOutInPlaying");

				ResetPlayingUIUnits();
				GameSlot.LoadSingleSlot(GameSlot.systemOrderFunctionList[0].coef[0]);

				StartGameAndStartNewSentence();
				bagCellBoardCanvas.UpdateItemCell();
				UpdateCurrentBagValue();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.saveLayout) {
				GameSlot.SaveLayout(GameSlot.systemOrderFunctionList[0].coef[0]);
				UpdateSaveLoadSlotBriefText();
				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.loadLayout) {
				// Loads the layout and moves straight to the abyss shop sell state before
				// refreshing the shop info and the item cells.
				StopCoroutine("CloseLoadListCR");
				StartCoroutine("CloseLoadListCR");
				GameSlot.LoadSingleLayout(GameSlot.systemOrderFunctionList[0].coef[0]);
				GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
				UpdateShopItemInfo();
				bagCellBoardCanvas.UpdateItemCell();

				GameSlot.isSystemOrderFunctionOn = false;
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartGameFromKnot) {
				// This branch and the next do not lower isSystemOrderFunctionOn here; the entry is
				// removed below all the same.
				StartGameFromKnot(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1]);
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartGameFromKnotAtSwitchMission) {
				StartGameFromKnotAtSwitchMission(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1]);
			} else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.jumpToSentence) {
				// coef[0] is the story id, coef[1] the paragraph number and coef[2] the timeline
				// page, passed in that order to StoryJumpTo.
				int storyId = GameSlot.systemOrderFunctionList[0].coef[0];
				int currentStoryNum_para = GameSlot.systemOrderFunctionList[0].coef[1];
				int timelinePageId = GameSlot.systemOrderFunctionList[0].coef[2];
				GameSlot.StoryJumpTo(storyId, currentStoryNum_para, timelinePageId);
				GameSlot.StartNewSentence();
				GameSlot.isSystemOrderFunctionOn = false;
			} else {
				// Unknown types return before RemoveAt, so the entry stays at the head and is seen
				// again next frame. The timer in CheckSystemOrderListOnTime then keeps growing.
				Debug.Log("function not in copanellist");
				return;
			}
			GameSlot.systemOrderFunctionList.RemoveAt(0);
		}
	}

	/// <summary>
	/// The timer grows while the queue has any entry and resets only when the queue is fully empty.
	/// A steady stream of entries counts the same as one stuck entry. Past 10 seconds, a bullet
	/// tagged "systemOrderListError" is added on every call.
	/// </summary>
	private void CheckSystemOrderListOnTime() {
		if (GameSlot.systemOrderFunctionList.Count > 0) {
			GameSlot.isSystemOrderFunctionOnTime += Time.deltaTime;
			if (GameSlot.isSystemOrderFunctionOnTime > 10) {
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("系统事件队列阻塞", 32, new Color(0.4f, 0.1f, 0.4f), new Vector3(0, 0, 0), "systemOrderListError", 1, true));
			}
		} else {
			GameSlot.isSystemOrderFunctionOnTime = 0;
		}
	}

	/// <summary>
	/// Records the time of each left click and keeps at most ShouSuTimeListMaxCount entries by
	/// dropping the oldest. The counter text updates only once the list is full. The warning fires
	/// on every click while ClickPerSecond is at or above the maximum.
	/// </summary>
	private void CheckClickSpeed() {
		if (Input.GetMouseButtonDown(0)) {
			GameSlot.shousu_time.Add(Time.time);
			if (GameSlot.shousu_time.Count > GameSlot.ShouSuTimeListMaxCount) {
				GameSlot.shousu_time.RemoveAt(0);
				shousuText.text = "每秒点击次数=" + GameSlot.ClickPerSecond;
			}
			if (GameSlot.ClickPerSecond >= GameSlot.MaxClickPerSecond) {
				Debug.Log ("GameSlot.ClickPerSecond = " + GameSlot.ClickPerSecond);
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["click_too_fast"].ToString(), 30, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition + (new Vector3(0, 200, 0)), "cps", 0.5f));
			}
		}
	}

	private void UpdatePrePositionCD() {
		// Counts down only while positive, so prePositionId is cleared once, on the frame the
		// timer crosses zero.
		if (prePositionCD > 0) {
			prePositionCD -= Time.deltaTime;
			if (prePositionCD <= 0) {
				prePositionId = 0;
			}
		}
	}

	private void SwitchPlayingBack() {
		// Runs at most once until hasSwitchedPlayingBack is cleared. That flag is set even when no
		// switch turns out to be needed.
		if (!GameSlot.hasSwitchedPlayingBack) {
			if (!isSwitchingPlayingBackCR) {
				GameSlot.hasSwitchedPlayingBack = true;
				preSceneBackId = 0;
				// preSceneBackId becomes the 1-based index of the first layer with x-scale above
				// 0.1, or 0 if none is visible.
				for (int i = 1; i <= playingBackLayer_list.Count; i++) {
					if (playingBackLayer_list[i - 1].transform.localScale.x > 0.1f) {
						preSceneBackId = i;
						break;
					}
				}
				Debug.Log("preSceneBackId = " + preSceneBackId + ",GameSlot.current_mss.scenePrefabSwitchInt[0]=" + GameSlot.current_mss.scenePrefabSwitchInt[0]);
				// The fade starts only when the visible layer differs from the target.
				// isSwitchingPlayingBackCR blocks a second search until the fade ends.
				if (preSceneBackId != GameSlot.current_mss.scenePrefabSwitchInt[0]) {
					isSwitchingPlayingBackCR = true;
					StopCoroutine("SwitchPlayingBackCR");
					StartCoroutine("SwitchPlayingBackCR");
				}
			}
		}
	}

	IEnumerator SwitchPlayingBackCR() {
		// The ids are captured once, so changes to current_mss during the fade do not move it.
		// nextId must be between 1 and playingBackLayer_list.Count.
		int preId = preSceneBackId;
		int nextId = GameSlot.current_mss.scenePrefabSwitchInt[0];
		// Puts the old layer back on and hides the new one, so the fade begins from the old
		// background.
		if (preId > 0) {
			playingBackLayer_list[preId - 1].transform.localScale = Vector3.one;
		}
		playingBackLayer_list[nextId - 1].transform.localScale = Vector3.zero;
		playingBackLayer_mask_image.color = new Color(0, 0, 0, 0);
		// Fades the black mask in over about one second of scaled time, since Time.deltaTime
		// follows Time.timeScale. At the skip speed of 10 it takes about 0.1 real seconds.
		for (float t = 0; t <= 1.0f; t += Time.deltaTime) {
			playingBackLayer_mask_image.color = new Color(0, 0, 0, t);
			yield return 0;
		}
		playingBackLayer_mask_image.color = new Color(0, 0, 0, 1);

		// The layers are swapped only while the mask is fully opaque, so the change itself is
		// never seen.
		if (preId > 0) {
			playingBackLayer_list[preId - 1].transform.localScale = Vector3.zero;
		}
		playingBackLayer_list[nextId - 1].transform.localScale = Vector3.one;
		for (float t = 1.0f; t >= 0f; t -= Time.deltaTime) {
			playingBackLayer_mask_image.color = new Color(0, 0, 0, t);
			yield return 0;
		}
		playingBackLayer_mask_image.color = new Color(0, 0, 0, 0);
		// Clearing the flag last lets SwitchPlayingBack start another switch.
		isSwitchingPlayingBackCR = false;
	}

	/// <summary>
	/// Switches the background instantly with no fade: every layer is hidden, then the target is
	/// shown. The target id is 1-based and must be within the list.
	/// </summary>
	private void UpdatePlayingBack() {
		int backId = GameSlot.current_mss.scenePrefabSwitchInt[0];
		for (int i = 1; i <= playingBackLayer_list.Count; i++) {
			playingBackLayer_list[i - 1].transform.localScale = Vector3.zero;
		}
		playingBackLayer_list[backId - 1].transform.localScale = Vector3.one;
	}
}
