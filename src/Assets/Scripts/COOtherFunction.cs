/*
 * Runs a daily reward panel whose coin balance is stored in PlayerPrefs under "positive_coin" and
 * copied into all 16 entries of GameSlot.positiveCoin. Each frame, Update reads the head of the
 * shared GameSlot.systemOrderFunctionList and turns a recognized order into a pending reward type.
 * In the same frame it grants the coins, records today as done for that type and refreshes the
 * button labels. Completed days for each type are kept as PositiveRecord strings joined by '|'
 * under "positive_record_N". Forum and QQ group rewards need 60 seconds in total, counted from
 * opening the link until the matching exit order arrives.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class COOtherFunction : MonoBehaviour {

	//Data[ui物体]
	[SerializeField] GameObject cultivatePanel;
	/// <summary>
	/// Opening always snaps the panel to the right-hand start point and slides it to the center.
	/// Closing snaps it to the center and slides it to the left-hand end point, keeping the same
	/// height.
	/// </summary>
	private Vector3 cultivatePanelStartPosition = new Vector3 (540f, -60f, 0f);
	private Vector3 cultivatePanelCenterPosition = new Vector3 (0f, -60f, 0f);
	private Vector3 cultivatePanelEndPosition = new Vector3 (-540f, -60f, 0f);

	[SerializeField] GameObject positiveCoinStr;
	[SerializeField] List<GameObject> positiveBtnStr = new List<GameObject> ();

	//2018-07-19UI显示优化
	private Text positiveCoinStrText;
	/// <summary>
	/// Filled in Start in the same order as positiveBtnStr, so index i-1 holds the label for reward
	/// type i, which UpdatePositiveBtnDisplay relies on.
	/// </summary>
	private List <Text> positiveBtnStrText = new List<Text>();

	//Data[机制]
	public static int readyToAddCoinType = 0;
	public static int readyToAddCoinValue = 0;
	/// <summary>
	/// Seconds counted today for the forum and QQ group visits, compared against 60. They are held
	/// only in these static fields, not in PlayerPrefs.
	/// </summary>
	public static int TodayForumTime = 0;
	public static int TodayQQGroupTime = 0;
	/// <summary>
	/// Shared by both timed visits, so the most recent OpenDailyForum or OpenDailyQQGroup call sets
	/// the start used by either exit order.
	/// </summary>
	public static int pauseStartTime = 0;

	// Use this for initialization
	void Start () {

		//2018-07-19UI显示优化
		positiveCoinStrText = positiveCoinStr.GetComponent<Text> ();

		for (int i = 1; i <= positiveBtnStr.Count; i++) {
			positiveBtnStrText.Add (positiveBtnStr [i - 1].GetComponent<Text> ());
		}

		Debug.Log("System.DateTime.Now="+MyMathf.StdDay());
		Debug.Log("System.DateTime.Now="+MyMathf.StdSecond());
	}
	
	// Update is called once per frame
	void Update () {

		// Orders are polled before the grant block, so an order taken from the list here is paid
		// out further down in this same Update.
		CheckSystemOrderList ();

		// Types 1 to 5 grant a fixed 10 coins and write today's record, so HasGotPositiveCoinToday
		// returns true for the rest of the day. Type 100 grants the order's amount and writes no
		// record. Any other positive value grants nothing but is still reset to 0.
		if (readyToAddCoinType > 0) {

			if (readyToAddCoinType == 1) {
				//日常卡路里摄入：
				TryAddCoin (10);
				SetTodayPositiveComplete (1);

			} else if (readyToAddCoinType == 2) {
				//梦梦状态优化：
				TryAddCoin (10);
				SetTodayPositiveComplete (2);

			} else if (readyToAddCoinType == 3) {
				//健康问题反思：
				TryAddCoin (10);
				SetTodayPositiveComplete (3);

			} else if (readyToAddCoinType == 4) {
				//心理健康讨论贴：
				TryAddCoin (10);
				SetTodayPositiveComplete (4);

			} else if (readyToAddCoinType == 5) {
				//心理健康QQ群：
				TryAddCoin (10);
				SetTodayPositiveComplete (5);

			} else if (readyToAddCoinType == 100) {
				//黑暗深渊升级兑换：
				TryAddCoin (readyToAddCoinValue);
			}

			UpdatePositiveBtnDisplay ();
			readyToAddCoinType = 0;
		}



	}

	void PauseTimeCounting ()
	{
		if (GameStatus.CurrentSceneState != SceneState.positive_forum_pause) {
			SceneState currentState = GameStatus.CurrentSceneState;
		}
	}

	/// <summary>
	/// Checks the system order list.
	/// </summary>
	void CheckSystemOrderList ()
	{
		// Only the head order is examined, so at most one order is handled per frame.
		if (GameSlot.systemOrderFunctionList.Count > 0) {

			if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_open_panel) {

				//打开养成系统面板
				OpenDailyCultivate ();

			} else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_add_coin_daily_kind) {


				readyToAddCoinType = 1;

            } else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_add_coin_daily_up) {


				readyToAddCoinType = 2;

            } else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_add_coin_daily_health) {


				readyToAddCoinType = 3;

            } else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_add_coin_forum) {

				readyToAddCoinType = 4;

            } else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_add_coin_QQGroup) {

				readyToAddCoinType = 5;


            } else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_cost_to_upgrade_hero_max_lv) {

				readyToAddCoinType = 100;//注意，这种情况下，还有额外数据传入
				// Takes the amount from the first coef, so this order type must carry at least one
				// value.
				readyToAddCoinValue = GameSlot.systemOrderFunctionList [0].coef [0];
                //绝望深渊积分兑换升级后自动记录 2018-11-03起
                PlayerPrefs.SetInt("abyss_hero_lv_max_upgrade", PlayerPrefs.GetInt("abyss_hero_lv_max_upgrade") + 1);
                COAbyss.readyToChangeHeroInfo = true;


			} else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_exit_forum) {


				// For example, a start of 1000 and a current value of 1045 adds 45 seconds. A
				// second 20-second visit brings the total to 65, and the button then offers the
				// prize.
				int deltaTime = MyMathf.StdSecond () - pauseStartTime;
				Debug.Log ("deltaTime= " + deltaTime);
				TodayForumTime += deltaTime;

				GameStatus.CurrentSceneState = SceneState.positive_main;
				UpdatePositiveBtnDisplay ();

			} else if (GameSlot.systemOrderFunctionList [0].funType == SystemFunctionType.positive_exit_QQGroup) {

				int deltaTime = MyMathf.StdSecond () - pauseStartTime;
				Debug.Log ("deltaTime= " + deltaTime);
				TodayQQGroupTime += deltaTime;

				GameStatus.CurrentSceneState = SceneState.positive_main;
				UpdatePositiveBtnDisplay ();

			} else {
				// An order of any other type stays at the head, unremoved, and the flag is not
				// cleared.
				return;
			}







			// Runs only for recognized orders, consuming exactly the head entry.
			GameSlot.isSystemOrderFunctionOn = false;
			GameSlot.systemOrderFunctionList.RemoveAt (0);//订单回收

		}
	}


	public void OpenHealthClock() 
	{
		COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences ["unopened_function"].ToString(), SystemFunctionType.none, false));
	}

	public void OpenSlotBackup() 
	{
		COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences ["unopened_function"].ToString(), SystemFunctionType.none, false));
	}

	public void OpenDailyCultivate() {


		// Saved so that CloseDailyCultivateCR can restore the state that was active before
		// opening.
		GameStatus.PreviousSceneState = GameStatus.CurrentSceneState;
		GameStatus.CurrentSceneState = SceneState.transing;

		//积分显示同步--优化卡路里界面：积分显示
		UpdateCoinDisplay ();
		UpdatePositiveBtnDisplay ();

		// Stopping by name first means a repeated open restarts the slide instead of running two
		// copies at once.
		StopCoroutine ("OpenDailyCultivateCR");
		StartCoroutine ("OpenDailyCultivateCR");
	}

	IEnumerator OpenDailyCultivateCR ()
	{
		cultivatePanel.transform.localPosition = cultivatePanelStartPosition;
		// For half a second, each frame covers min(1, 15·deltaTime) of the remaining distance. At
		// 60 fps that is about a quarter per frame, so after roughly 30 frames the gap is tiny and
		// the final assignment snaps the panel exactly.
		for (float t = 0; t <= 0.5f; t += Time.deltaTime) {
			cultivatePanel.transform.localPosition = Vector3.Lerp (cultivatePanel.transform.localPosition, cultivatePanelCenterPosition, Mathf.Min (1.0f, 15 * Time.deltaTime));
			yield return null;
		}
		cultivatePanel.transform.localPosition = cultivatePanelCenterPosition;
		// The panel accepts input as positive_main only after the slide finishes.
		GameStatus.CurrentSceneState = SceneState.positive_main;
	}

	public void CloseDailyCultivate() {

		GameStatus.CurrentSceneState = SceneState.transing;

		StopCoroutine ("CloseDailyCultivateCR");
		StartCoroutine ("CloseDailyCultivateCR");
	}

	IEnumerator CloseDailyCultivateCR ()
	{
		cultivatePanel.transform.localPosition = cultivatePanelCenterPosition;
		for (float t = 0; t <= 0.5f; t += Time.deltaTime) {
			cultivatePanel.transform.localPosition = Vector3.Lerp (cultivatePanel.transform.localPosition, cultivatePanelEndPosition, Mathf.Min (1.0f, 15 * Time.deltaTime));
			yield return null;
		}
		cultivatePanel.transform.localPosition = cultivatePanelEndPosition;
		// Restores the state saved by OpenDailyCultivate.
		GameStatus.CurrentSceneState = GameStatus.PreviousSceneState;
	}

	//2018-07-19UI显示优化
	void UpdatePositiveBtnDisplay(){
		// A type claimed today shows "has got" and types 1 to 3 otherwise show "get prize". Types
		// 4 and 5 show progress such as "45/60" until 60 seconds are reached. Labels past the
		// fifth are left unchanged.
		for (int i = 1; i <= positiveBtnStrText.Count; i++) {

			if (HasGotPositiveCoinToday (i)) {
				positiveBtnStrText [i - 1].text = SentenceBank.pack.sentences ["cultivate_has_got"].ToString ();

			} else {
				if (i <= 3) {
					positiveBtnStrText [i - 1].text = SentenceBank.pack.sentences ["cultivate_get_prize"].ToString ();

				} else if (i == 4) {
					if (TodayForumTime < 60) {
						positiveBtnStrText [i - 1].text = Mathf.FloorToInt (TodayForumTime) + "/60";
					} else {
						positiveBtnStrText [i - 1].text = SentenceBank.pack.sentences ["cultivate_get_prize"].ToString ();
					}

				} else if (i == 5) {
					if (TodayQQGroupTime < 60) {
						positiveBtnStrText [i - 1].text = Mathf.FloorToInt (TodayQQGroupTime) + "/60";
					} else {
						positiveBtnStrText [i - 1].text = SentenceBank.pack.sentences ["cultivate_get_prize"].ToString ();
					}

				}
			}
		}
	}

	void UpdateCoinDisplay() {

		// The temporary array only relays the single stored value into the 16 mirror entries. A
		// missing key, or a read that throws, resets the balance to 0 through InitCoin.
		int[] temp_u16CoinClymer = new int[16];
		int temp_intCoin = 0;

		if (PlayerPrefs.HasKey ("positive_coin")) {
			try {

				temp_intCoin = PlayerPrefs.GetInt ("positive_coin");
				for (int i = 0; i < 16; i++) {
					temp_u16CoinClymer [i] = temp_intCoin;
					GameSlot.positiveCoin [i] = temp_u16CoinClymer [i];
				}
			} catch {
				InitCoin();
			}
		} else {
			InitCoin();
		}

		// Read again after any reset, so the label always matches what is stored.
		positiveCoinStrText.text = PlayerPrefs.GetInt ("positive_coin").ToString ();
	}

	public void OpenDailyKind ()
	{
		// The offer opens only when type 1 is unclaimed today and no message box is showing. Its
		// order type is the one CheckSystemOrderList maps to reward 1, and Update pays a fixed 10
		// regardless of the coef.
		if (HasGotPositiveCoinToday (1) == false && COMsgbox.IsMsgBoxOn == false) {
			COMsgbox.newMsgBoxList.Add (new MsgBox (SentenceBank.pack.sentences ["cultivate_take_title"].ToString (), SentenceBank.pack.sentences ["cultivate_take_desc"].ToString (), new SystemOrderFunctionUnit (SystemFunctionType.positive_add_coin_daily_kind, new int[]{ 10 }), false));
		}
	}
	public void OpenDailyUp ()
	{
		if (HasGotPositiveCoinToday (2) == false && COMsgbox.IsMsgBoxOn == false) {
			COMsgbox.newMsgBoxList.Add (new MsgBox (SentenceBank.pack.sentences ["cultivate_take_title"].ToString (), SentenceBank.pack.sentences ["cultivate_take_desc"].ToString (), new SystemOrderFunctionUnit (SystemFunctionType.positive_add_coin_daily_up, new int[]{ 10 }), false));
		}
	}
	public void OpenDailyHealth ()
	{
		if (HasGotPositiveCoinToday (3) == false && COMsgbox.IsMsgBoxOn == false) {
			COMsgbox.newMsgBoxList.Add (new MsgBox (SentenceBank.pack.sentences ["cultivate_take_title"].ToString (), SentenceBank.pack.sentences ["cultivate_take_desc"].ToString (), new SystemOrderFunctionUnit (SystemFunctionType.positive_add_coin_daily_health, new int[]{ 10 }), false));
		}
	}
	public void OpenDailyForum()
	{
		// Once 60 seconds have been counted, the reward order is queued directly. Otherwise the
		// start time is stamped, a pause box tied to positive_exit_forum is shown, the link is
		// opened and the scene enters the forum pause state.
		if (HasGotPositiveCoinToday (4) == false && COMsgbox.IsMsgBoxOn == false) {
			
			//浏览满1分钟
			if (TodayForumTime >= 60) {
				GameSlot.AddSystemOrderFunction (SystemFunctionType.positive_add_coin_forum);
			}
			else {



				//1单位秒
				pauseStartTime = MyMathf.StdSecond ();
				Debug.Log ("pauseStartTime= " + pauseStartTime);


				COMsgbox.newMsgBoxList.Add (new MsgBox (SentenceBank.pack.sentences ["pause"].ToString (), SentenceBank.pack.sentences ["cultivate_exit_pause"].ToString (), SystemFunctionType.positive_exit_forum, true));
				MyLinks.OpenForum (1);
				GameStatus.CurrentSceneState = SceneState.positive_forum_pause;
			}

		}
	}
	public void OpenDailyQQGroup()
	{
		// Same flow as the forum, using the QQ group total, the positive_exit_QQGroup exit order
		// and its own pause state.
		if (HasGotPositiveCoinToday (5) == false && COMsgbox.IsMsgBoxOn == false) {
			//浏览满1分钟
			if (TodayQQGroupTime >= 60) {
				GameSlot.AddSystemOrderFunction (SystemFunctionType.positive_add_coin_QQGroup);
			}
			else {





				//1单位秒
				pauseStartTime = MyMathf.StdSecond ();
				Debug.Log ("pauseStartTime= " + pauseStartTime);


				COMsgbox.newMsgBoxList.Add (new MsgBox (SentenceBank.pack.sentences ["pause"].ToString (), SentenceBank.pack.sentences ["cultivate_exit_pause"].ToString (), SystemFunctionType.positive_exit_QQGroup, true));
				MyLinks.OpenQQGroup (1);
				GameStatus.CurrentSceneState = SceneState.positive_QQGroup_pause;
			}
		}
	}


	//--------------------------------------------------------数据管理--------------------------------------------------------

	public void TryAddCoin (int delta)
	{
		// If AddCoin throws, the balance is reset to 0 before adding again, so it ends up equal to
		// delta.
		if (PlayerPrefs.HasKey ("positive_coin")) {
			try {
				AddCoin (delta);
			} catch {
				InitCoin ();
				AddCoin (delta);
			}

		} else {
			InitCoin ();
			AddCoin (delta);
		}

		//积分显示同步--优化卡路里界面：积分显示
		UpdateCoinDisplay ();
	}

	/// <summary>
	/// Writes 0 to PlayerPrefs and to all 16 mirror entries.
	/// </summary>
	public void InitCoin ()
	{
		int[] temp_u16CoinClymer = new int[16];
		int temp_intCoin = 0;

		PlayerPrefs.SetInt ("positive_coin", 0);
		for (int i = 0; i < 16; i++) {
			temp_u16CoinClymer [i] = temp_intCoin;
			GameSlot.positiveCoin [i] = temp_u16CoinClymer [i];
		}

	}

	public void AddCoin (int delta)
	{
		int[] temp_u16CoinClymer = new int[16];
		int temp_intCoin = 0;


		// For example, a balance of 30 plus a delta of 10 stores 40, and all 16 entries become 40.
		PlayerPrefs.SetInt ("positive_coin", PlayerPrefs.GetInt ("positive_coin") + delta);
		temp_intCoin = PlayerPrefs.GetInt ("positive_coin");
		for (int i = 0; i < 16; i++) {
			temp_u16CoinClymer [i] = temp_intCoin;
			GameSlot.positiveCoin [i] = temp_u16CoinClymer [i];
		}
	}

	public void SetTodayPositiveComplete (int type)
	{
		// Appends "day#date" after a '|', so "12#…" becomes "12#…|13#…". A missing key or a failed
		// read replaces the whole record with today's entry alone. Calling it twice on one day
		// appends today twice.
		if (PlayerPrefs.HasKey ("positive_record_" + type)) {
			string record = "";
			try {






				record = PlayerPrefs.GetString ("positive_record_" + type);


				Debug.Log ("positive_record_" + type + " =" + record);

				int totalDay = MyMathf.StdDay ();//求现在时间的天数，第一次打开程序是0天
				// The long date string is kept only as the comment; matching uses totalDay alone.
				PositiveRecord newRecord = new PositiveRecord (totalDay, System.DateTime.Now.Date.ToLongDateString ());//求得今天包含的dayStr
				record = record + "|" + newRecord.DataStr;//拼接

				PlayerPrefs.SetString ("positive_record_" + type, record);
			} catch {
				int totalDay = MyMathf.StdDay ();//求现在时间的天数，第一次打开程序是0天
				PositiveRecord newRecord = new PositiveRecord (totalDay, System.DateTime.Now.Date.ToLongDateString ());
				PlayerPrefs.SetString ("positive_record_" + type, newRecord.DataStr);
			}

		} else {
			int totalDay = MyMathf.StdDay ();//求现在时间的天数，第一次打开程序是0天
			PositiveRecord newRecord = new PositiveRecord (totalDay, System.DateTime.Now.Date.ToLongDateString ());
			PlayerPrefs.SetString ("positive_record_" + type, newRecord.DataStr);

		}
	}

	public bool HasGotPositiveCoinToday (int type)
	{
		if (PlayerPrefs.HasKey ("positive_record_" + type)) {
			string record = "";
			try {
				record = PlayerPrefs.GetString ("positive_record_" + type);


				Debug.Log ("positive_record_" + type + " =" + record);


				// Returns true if any entry's totalDay equals today. An entry without '#' makes
				// PositiveRecord throw, and the catch then reports false. An empty stored string
				// splits to one such entry and also gives false.
				string[] recordInfo = record.Split ('|');
				List<PositiveRecord> listPositiveRecord = new List<PositiveRecord> ();
				for (int i = 1; i <= recordInfo.Length; i++) {
					listPositiveRecord.Add (new PositiveRecord (recordInfo [i - 1]));
				}
				for (int i = 1; i <= listPositiveRecord.Count; i++) {
					if (listPositiveRecord [i - 1].totalDay == MyMathf.StdDay ()) {
						return true;
					}
				}
				return false;
			} catch {
				return false;
			}
		} else {
			return false;
		}
	}







	//--------------------------------------------------------规则--------------------------------------------------------

	public static int GetPositiveCoin {
		// Returns 0 when the key is absent or the read throws, and unlike UpdateCoinDisplay it
		// writes nothing back.
		get {
			if (PlayerPrefs.HasKey ("positive_coin")) {
				int temp_coin;
				try {
					//获取PlayerPrefs的类型数组
					temp_coin = PlayerPrefs.GetInt ("positive_coin");
				} catch {
					//若获取的PlayerPrefs为空------初始化一段
					temp_coin = 0;
				}


				return temp_coin;
			}
			return 0;
		}
	}



	/// <summary>
	/// Shows the same "unopened function" notice as OpenHealthClock and OpenSlotBackup.
	/// </summary>
	public void _404Forever ()
	{
		COMsgbox.newMsgBoxList.Add (new MsgBox ("404", SentenceBank.pack.sentences ["unopened_function"].ToString (), SystemFunctionType.none, false));
	}
}

/// <summary>
/// One completed day stored as "totalDay#comment" and joined with '|' into the per-type record.
/// </summary>
public class PositiveRecord {
	public int totalDay;
	public string comment;

	public PositiveRecord() {
		totalDay = 1;
		comment = "no comment";
	}
	public PositiveRecord(int day1, string comment1) {
		totalDay = day1;
		comment = comment1;
	}

	/// <summary>
	/// A failed day parse is reported and leaves totalDay at 0. Input without '#' throws from the
	/// comment index and propagates to the caller, and text after a second '#' is dropped.
	/// </summary>
	public PositiveRecord(string dataStr) {
		string[] tempArray = dataStr.Split ('#');
		try {
			totalDay = int.Parse (tempArray [0]);
		} catch {
			TextBullet.printErrorInfoBullet("total day int parse error");
		}
		comment = tempArray [1];
	}
	/// <summary>
	/// This string is read back by the string constructor only while the comment contains neither
	/// '#' nor the '|' record separator.
	/// </summary>
	public string DataStr{
		get {
			return totalDay + "#"+ comment;
		}
	}
}
