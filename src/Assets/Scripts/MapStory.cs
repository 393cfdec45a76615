/*
 * Parses a story text, one sentence per line, into a static ordered list of MapStorySentence
 * objects and a three-level index, partStartId. The index maps timeline, knot and small part to
 * the 1-based sentence number where that part starts. Load then checks ordering, jump targets,
 * choices and mission counts, and records the outcome in errorId. GetSentence, GetFirstMissionId,
 * GetLargePartLength and ExistPart all read these shared lists, so Load has to run first.
 * GetFirstMissionId also walks forward through plain sentences and applies their bag and history
 * effects through GameSlot, while MapStoryCase and MapStoryItem hold id and level data read from
 * small XML fragments.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


using System.Xml;

/// <summary>
/// This class deals with the flow of the whole story, stores all story rules in all timelines.
/// 
/// </summary>
public class MapStory
{
	/// <summary>
	/// Every parsed line in file order. A sentence's 1-based position here is its sentenceId, so
	/// its list index is sentenceId - 1.
	/// </summary>
	public static List<MapStorySentence> sentences = new List<MapStorySentence>();
	/// <summary>
	/// partStartId[t-1][k-1][s-1] holds the 1-based sentenceId where small part s of knot k of
	/// timeline t starts. For example, lines with ids (1,1,1), (1,1,1), (1,1,2), (1,2,1) give
	/// [[[1,3],[4]]].
	/// </summary>
	public static List<List<List<int>>> partStartId = new List<List<List<int>>>();
	/// <summary>
	/// Last error code set by Load or its checks, where 0 means none. Init does not reset it, so a
	/// value from an earlier load stays unless a later step overwrites it.
	/// </summary>
	public static int errorId = 0;
	/// <summary>
	/// Compared with functionOpenState in CheckBagShowHide; a sentence with exactly this value
	/// hides the bag panel.
	/// </summary>
	public const int lockAllFunctionNum = 11111;

	/// <summary>
	/// Clear keeps the same list objects, so any reference to them sees the emptied contents rather
	/// than a new list.
	/// </summary>
	public static void Init()
	{
		sentences.Clear();
		partStartId.Clear();
	}

	/// <summary>
	/// Resets to an empty story without parsing anything.
	/// </summary>
	public static void Load()
	{
		Init();
	}

	public static void Load(string dataStr)
	{
		Init();

		// Splitting on '\n' keeps any '\r' at line ends. A trailing newline leaves a last element
		// of "" or "\r", which is dropped from the count and marks the text as ending in a blank.
		// For example, "a\r\nb\r\n" gives three elements but MaxSentenceId 2. An empty dataStr
		// gives one empty element, MaxSentenceId 0, and the error path after the loop.
		bool TextEndWithBlank = false;
		string[] arrayLines = dataStr.Split('\n');
		int MaxSentenceId = arrayLines.Length;
		if (arrayLines[MaxSentenceId - 1] == "" || arrayLines[MaxSentenceId - 1] == "\r")
		{
			Debug.Log("story last is blank line");
			TextEndWithBlank = true;
			MaxSentenceId -= 1;
		}

		Debug.Log("story len = " + MaxSentenceId);

		// These counters track the current timeline, knot and small part while indexing. They
		// start at 1 because the seed entry below already stands for part (1,1,1).
		int timelineCount = 1;
		int knotCount = 1;
		int smallPartCount = 1;
		int sentenceOrderCount = 0;

		//默认增加在索引0位置，代表避免错误的句子  但没有实际用处
		partStartId.Add(new List<List<int>>());
		// The seed makes partStartId[0][0][0] = 1. A first line with ids (1,1,1) therefore falls
		// into the plain else branch below and gets order 1 without adding an index entry.
		// GetSentence also falls back to this entry on error.
		partStartId[0].Add(new List<int>());
		partStartId[0][0].Add(1);

		//0级字串解析

		for (int sentenceId = 1; sentenceId <= MaxSentenceId; sentenceId++)
		{
			try
			{
				int lineLength = arrayLines[sentenceId - 1].Length;
				string line = "";
				// Each line except an unterminated final one loses its last character, which for
				// CRLF text is the '\r'. When the text ends in a blank, the final counted line was
				// also followed by '\n', so it is trimmed too. An empty line gives Substring a
				// length of -1, which throws into the catch.
				if (TextEndWithBlank || sentenceId != MaxSentenceId)
				{
					line = arrayLines[sentenceId - 1].Substring(0, lineLength - 1);
				}
				else
				{
					line = arrayLines[sentenceId - 1].Substring(0, lineLength);
				}

				//添加句子类
				sentences.Add(new MapStorySentence(line));

				//防止解末尾空行、或者看到错误的story
				if (sentences[sentenceId - 1].errorId > 0)
				{
					// A sentence that reports its own errorId stays in the list but stops parsing,
					// so sentences.Count ends below MaxSentenceId unless it was the final line.
					errorId = 2;//2故事编码错误
					break;
				}

				//判断结章序号是否有问题
				if (sentenceId >= 2)
				{
					// An id may only grow by exactly one at the highest level that changes, and
					// the previous sentence is then flagged as closing that level and every level
					// below it. For example, (1,3,2) followed by (2,1,1) marks (1,3,2) as the end
					// of its timeline, knot and small part, while (1,3,2) followed by (1,5,1) is
					// sequence error 3. When the timeline changes, the new line's knot and small
					// part ids are not compared.
					if (sentences[sentenceId - 1].timeLineId != sentences[sentenceId - 2].timeLineId)//判断是否为第一段
					{
						if (sentences[sentenceId - 1].timeLineId != sentences[sentenceId - 2].timeLineId + 1)
						{
							string debugMessage = "时间线语序错误！=" + sentences[sentenceId - 2].timeLineId + "," + sentences[sentenceId - 1].timeLineId
								+ "," + sentences[sentenceId - 1].sentence;
							TextBullet.printErrorInfoBullet(debugMessage);
							Debug.Log(debugMessage);
							errorId = 3;//3语序
							break;
						}
						sentences[sentenceId - 2].isEndOfTimeLine = true;
						sentences[sentenceId - 2].isEndOfKnot = true;
						sentences[sentenceId - 2].isEndSentence = true;
					}
					else if (sentences[sentenceId - 1].knotId != sentences[sentenceId - 2].knotId)//判断是否为章的最后一段
					{
						if (sentences[sentenceId - 1].knotId != sentences[sentenceId - 2].knotId + 1)
						{
							string debugMessage = "节点语序错误！=" + sentences[sentenceId - 2].knotId + "," + sentences[sentenceId - 1].knotId
								+ "," + sentences[sentenceId - 1].sentence;
							TextBullet.printErrorInfoBullet(debugMessage);
							Debug.Log(debugMessage);
							errorId = 3;//3语序 防止跳章序号
							break;
						}
						sentences[sentenceId - 2].isEndOfKnot = true;
						sentences[sentenceId - 2].isEndSentence = true;
					}
					else if (sentences[sentenceId - 1].smallPartId != sentences[sentenceId - 2].smallPartId)
					{
						if (sentences[sentenceId - 1].smallPartId != sentences[sentenceId - 2].smallPartId + 1)
						{
							string debugMessage = "小段落语序错误！=" + sentences[sentenceId - 2].knotId + "," + sentences[sentenceId - 2].smallPartId + ","
								+ sentences[sentenceId - 1].knotId + "," + sentences[sentenceId - 1].smallPartId + "," + sentences[sentenceId - 1].sentence;
							TextBullet.printErrorInfoBullet(debugMessage);
							Debug.Log(debugMessage);
							errorId = 3;//3语序 防止跳章序号
							break;
						}
						sentences[sentenceId - 2].isEndSentence = true;
					}
				}

				//更新索引
				if (sentences[sentenceId - 1].timeLineId != timelineCount)
				{
					partStartId.Add(new List<List<int>>());
					partStartId[partStartId.Count - 1].Add(new List<int>());
					partStartId[partStartId.Count - 1][0].Add(sentenceId);

					timelineCount++;
					knotCount = 1;
					smallPartCount = 1;
					sentenceOrderCount = 1;
				}
				else if (sentences[sentenceId - 1].knotId != knotCount)
				{
					partStartId[partStartId.Count - 1].Add(new List<int>());
					int t = partStartId[partStartId.Count - 1].Count;
					partStartId[partStartId.Count - 1][t - 1].Add(sentenceId);

					knotCount++;
					smallPartCount = 1;
					sentenceOrderCount = 1;
				}
				else if (sentences[sentenceId - 1].smallPartId != smallPartCount)
				{
					int t = partStartId[partStartId.Count - 1].Count;
					partStartId[partStartId.Count - 1][t - 1].Add(sentenceId);

					smallPartCount++;
					sentenceOrderCount = 1;
				}
				else
				{
					// sentenceOrderCount is the 1-based position inside the current small part and
					// restarts at 1 at each new part, so three lines in one part get orders 1, 2
					// and 3.
					sentenceOrderCount += 1;
				}

				sentences[sentenceId - 1].sentenceOrderId = sentenceOrderCount;

			}
			catch
			{
				// Any exception while reading a line, including one from the MapStorySentence
				// constructor, ends parsing with error 1.
				string debugMessage = "语言包解析错误 wrong language pack";
				Debug.Log(debugMessage);
				TextBullet.printErrorInfoBullet(debugMessage);
				errorId = 1;//1故事文字错误
				break;
			}
		}

		//解析中途停止或没有句子时，保留错误码，不再标记末句与检查
		if (sentences.Count < MaxSentenceId || sentences.Count == 0)
		{
			// A break or an empty story leaves the partial lists in place and skips end marking
			// and every check. An error code already set by a more specific failure is kept.
			if (errorId == 0)
			{
				errorId = 1;//1故事文字错误
			}
			return;
		}

		// The final sentence closes every level; SetOtherVariable reads this to mark the line
		// before it.
		sentences[MaxSentenceId - 1].isEndOfTimeLine = true;
		sentences[MaxSentenceId - 1].isEndOfKnot = true;
		sentences[MaxSentenceId - 1].isEndSentence = true;

		// This runs after all end flags are set, since isBeforeEndOfKnot is derived from
		// isEndOfKnot. The checks then run in a fixed order, and a later failing check overwrites
		// the errorId of an earlier one.
		SetOtherVariable();

		CheckingsOfSentence();
	}

	/// <summary>
	/// Each failing check reports through Debug.Log and TextBullet and sets its own code.
	/// CheckBagShowHide cannot fail and only fills the isHideBagPanel flags.
	/// </summary>
	private static void CheckingsOfSentence()
	{
		//1.1 autoJump的情况
		//1.2 实时动态的情况  还有真实情况
		CheckLinks();

		//检查标准选择的部分
		CheckStdChoiceJump();

		//检查需求任务相关的部分
		CheckMissionNumber();

		//检查背包相关
		CheckBagShowHide();
	}

	/// <summary>
	/// Validates jump targets. Auto-jump lines at the end of a small part need toPart[0], and
	/// non-mission lines with case items need both targets. Missions that are not waiting need only
	/// toPart[0] when msAfterSentence is 0, and both targets otherwise. The loop stops at the first
	/// bad link, so only one is reported per load.
	/// </summary>
	private static void CheckLinks()
	{
		string debugMessage = "";

		foreach (MapStorySentence i in sentences)
		{
			//检查linkzhi跳转的问题
			if (i.canAutoJump && i.isEndSentence)
			{
				// An auto-jump line that is not the end of its small part falls through to the
				// following branches instead.
				if (ExistPart(i.toPart[0]))
				{
					continue;
				}
				else
				{
					debugMessage = "wrong autojump link at = " + i.timeLineId + "," + i.knotId + "," + i.smallPartId
									+ "," + i.speaker + ":" + i.sentence;
					break;
				}
			}
			else if (i.sentenceType != 4 && i.caseItemIdList.Count > 0) //实时case的正常判断标准   case含caseId情况下，必须能跳转到caseId指向
			{
				if (ExistPart(i.toPart[0]) && ExistPart(i.toPart[1]))
				{
					continue;
				}
				else
				{
					debugMessage = "wrong real-time switchcase link at = " + i.timeLineId + "," + i.knotId + "," + i.smallPartId
									+ "," + i.speaker + ":" + i.sentence;
					break;
				}
			}
			else if (i.sentenceType == 4 && i.waitMissionId == 0)//需求的情况,但不是挂起的需求
			{
				if (i.msAfterSentence == 0) //不等待而立刻跳转的情况  endless mission with SentenceId after
				{
					if (ExistPart(i.toPart[0]))
					{
						continue;
					}
					else
					{
						debugMessage = "wrong endless mission link at = " + i.timeLineId + "," + i.knotId + "," + i.smallPartId
										+ "," + i.speaker + ":" + i.sentence;
						break;
					}
				}
				else if (!ExistPart(i.toPart[0]) || !ExistPart(i.toPart[1])) //需要等待的情况
				{
					debugMessage = "wrong mission link at = " + i.timeLineId + "," + i.knotId + "," + i.smallPartId
									+ "," + i.speaker + ":" + i.sentence;
					break;
				}
				else
				{
					continue;
				}
			}
		}

		// An empty message means every checked link resolved, and errorId is then left unchanged.
		if (debugMessage != "")
		{
			errorId = 4;//4链接错误的地方
			TextBullet.printErrorInfoBullet(debugMessage);
			Debug.Log(debugMessage);
		}

	}

	/// <summary>
	/// For each sentence of type 2 with dialog box type 2, the text must be choices separated by
	/// '|'. Each choice is written as text&amp;timeline#knot#smallPart with a target that exists,
	/// e.g. "Go&amp;1#2#1|Stay&amp;1#1#3". The first bad choice in a sentence reports error 5, and
	/// later sentences are still checked.
	/// </summary>
	private static void CheckStdChoiceJump()
	{
		for (int i = 1; i <= sentences.Count; i++)
		{
			if (sentences[i - 1].sentenceType == 2 && sentences[i - 1].diaBoxType == 2)
			{
				string[] choices = sentences[i - 1].sentence.Split('|');
				bool nextDefault = false;

				for (int j = 1; j <= choices.Length; j++)
				{
					//选项文本&timeLine#knot#smallPart
					string[] choiceParts = choices[j - 1].Split('&');
					//先保底错一个
					if (choiceParts.Length < 2)
					{
						nextDefault = true;
						break;
					}

					// choiceParts[1] is the text between the first and second '&'; anything after
					// a second '&' is not examined.
					string[] partIds = choiceParts[1].Split('#');

					if (partIds.Length != 3)
					{
						nextDefault = true;
						break;
					}

					try
					{
						// int.Parse throws on non-numeric ids, and the catch turns that into the
						// same error.
						if (!ExistPart(int.Parse(partIds[0]), int.Parse(partIds[1]), int.Parse(partIds[2])))
						{
							nextDefault = true;
							break;
						}
					}
					catch
					{
						TextBullet.printErrorInfoBullet("int parse error");
						nextDefault = true;
						break;
					}
				}

				if (nextDefault)
				{
					string debugMessage = "句子" + sentences[i - 1].timeLineId + "#" + sentences[i - 1].knotId + "#"
											+ sentences[i - 1].smallPartId + "#" + sentences[i - 1].sentenceOrderId + "=[" + sentences[i - 1].sentence + "]的跳转数值填写错误！";
					Debug.Log(debugMessage);
					TextBullet.printErrorInfoBullet(debugMessage);
					errorId = 5;//5默认选项错误
				}

			}

			// An '&' in any sentence that is not type 2 with box type 2 is also error 5, so '&'
			// may appear only in such choice sentences.
			if (sentences[i - 1].sentence.Contains("&"))
			{
				if (sentences[i - 1].sentenceType != 2 || sentences[i - 1].diaBoxType != 2)
				{
					string debugMessage = "句子" + sentences[i - 1].timeLineId + "#" + sentences[i - 1].knotId + "#"
											+ sentences[i - 1].smallPartId + "#" + sentences[i - 1].sentenceOrderId + "=[" + sentences[i - 1].sentence + "]的句子类型填写错误！";
					Debug.Log(debugMessage);
					TextBullet.printErrorInfoBullet(debugMessage);
					errorId = 5;//5默认选项错误
				}
			}
		}
	}

	/// <summary>
	/// For mission sentences (type 4) with case item id -4, the first number found in the text must
	/// equal that case item's level. Levels of 16 or above, and text with no number, are not
	/// compared. A mismatch sets error 6 and checking continues.
	/// </summary>
	private static void CheckMissionNumber()
	{
		for (int i = 1; i <= sentences.Count; i++)
		{
			if (sentences[i - 1].sentenceType == 4)
			{
				if (sentences[i - 1].ContainCaseItemId(-4))
				{
					List<int> tempNumberList = MyStrFunc.DragNumberFromStr(sentences[i - 1].sentence);
					if (tempNumberList.Count > 0 && tempNumberList[0] != sentences[i - 1].GetCaseItemLvByCaseItemId(-4) && sentences[i - 1].GetCaseItemLvByCaseItemId(-4) < 16)
					{
						string debugMessage = "句子" + sentences[i - 1].timeLineId + "#" + sentences[i - 1].knotId + "#"
												+ sentences[i - 1].smallPartId + "#" + sentences[i - 1].sentenceOrderId + "=[" + sentences[i - 1].sentence + "]的需求格子数量填写不一致！";
						Debug.Log(debugMessage);
						TextBullet.printErrorInfoBullet(debugMessage);
						errorId = 6;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets isHideBagPanel on every sentence. The first and last are always hidden, and each
	/// sentence between them takes the first matching rule: lines in timeline 1 knot 1 show, and
	/// missions show. Next, the first id of the first case, get-out or put-in group shows when
	/// positive and hides otherwise. A lockAllFunctionNum state hides, and anything else shows. The
	/// counters are only logged.
	/// </summary>
	private static void CheckBagShowHide()
	{
		int procount = 0;
		int hidecount = 0;
		int normalBlankCount = 0;

		// Load returns before the checks when sentences is empty, so indices 0 and Count - 1 exist
		// here; with one sentence both refer to it.
		sentences[0].isHideBagPanel = true;
		sentences[sentences.Count - 1].isHideBagPanel = true;

		for (int i = 2; i <= sentences.Count - 1; i++)
		{
			//第一章第一节
			if (sentences[i - 1].knotId == 1 && sentences[i - 1].timeLineId == 1)
			{
				sentences[i - 1].isHideBagPanel = false;
				procount++;
			}
			else if (sentences[i - 1].sentenceType == 4)
			{
				sentences[i - 1].isHideBagPanel = false;
			}
			else if (sentences[i - 1].caseItemIdList.Count > 0)
			{
				if (sentences[i - 1].caseItemIdList[0][0] > 0)
				{
					sentences[i - 1].isHideBagPanel = false;
				}
				else
				{
					sentences[i - 1].isHideBagPanel = true;
				}
			}
			else if (sentences[i - 1].getOutItemIdList.Count > 0)
			{
				if (sentences[i - 1].getOutItemIdList[0][0] > 0)
				{
					sentences[i - 1].isHideBagPanel = false;
				}
				else
				{
					sentences[i - 1].isHideBagPanel = true;
				}
			}
			else if (sentences[i - 1].putInItemIdList.Count > 0)
			{
				if (sentences[i - 1].putInItemIdList[0][0] > 0)
				{
					sentences[i - 1].isHideBagPanel = false;
				}
				else
				{
					sentences[i - 1].isHideBagPanel = true;
				}
			}
			else if (sentences[i - 1].functionOpenState == lockAllFunctionNum)
			{
				sentences[i - 1].isHideBagPanel = true;
				hidecount++;
			}
			else
			{
				sentences[i - 1].isHideBagPanel = false;
				normalBlankCount++;
			}
		}

		Debug.Log("procount =" + procount);
		Debug.Log("hidecount =" + hidecount);
		Debug.Log("normalBlankCount =" + normalBlankCount);
	}

	/// <summary>
	/// Flags the second-to-last sentence of each knot by looking one step back from every
	/// isEndOfKnot line in the same timeline and knot. For example, a knot of sentences 4, 5 and 6
	/// marks 5. A one-line knot marks nothing, since its predecessor belongs to another knot.
	/// </summary>
	private static void SetOtherVariable()
	{
		for (int i = 2; i <= sentences.Count; i++)
		{
			if (sentences[i - 1].isEndOfKnot && sentences[i - 1].timeLineId == sentences[i - 2].timeLineId && sentences[i - 1].knotId == sentences[i - 2].knotId)
			{
				sentences[i - 2].isBeforeEndOfKnot = true;
			}
		}
	}

	/// <summary>
	/// toPart vectors hold x as timeline, y as knot and z as small part.
	/// </summary>
	private static bool ExistPart(Vector3Int part)
	{
		return ExistPart(part.x, part.y, part.z);
	}

	/// <summary>
	/// A part exists when each 1-based id is within the counts stored in partStartId; zero and
	/// negative ids fail. With [[[1,3],[4]]], (1,1,2) and (1,2,1) exist, while (1,2,2) and (2,1,1)
	/// do not.
	/// </summary>
	private static bool ExistPart(int timeLineId, int knotId, int smallPartId)
	{
		if (timeLineId <= 0 || timeLineId > partStartId.Count)
		{
			return false;
		}
		if (knotId <= 0 || knotId > partStartId[timeLineId - 1].Count)
		{
			return false;
		}
		if (smallPartId <= 0 || smallPartId > partStartId[timeLineId - 1][knotId - 1].Count)
		{
			return false;
		}

		return true;
	}



	/// <summary>
	/// Resolves a position to the zero-based index start + orderId - 2, where start is the small
	/// part's first sentenceId. With [[[1,3],[4]]], (1,1,2,2) gives index 3, the fourth sentence.
	/// orderId is not limited to the small part's length, so a larger order reads on into following
	/// lines; only an index outside the lists reaches the catch.
	/// </summary>
	public static MapStorySentence GetSentence(int timeLineId, int knotId, int smallPartId, int orderId)
	{
		int tempIndex = 0;
		try
		{
			tempIndex = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
			return new MapStorySentence(sentences[tempIndex - 1 + orderId - 1]);
		}
		catch
		{
			//record read error
			GameSlot.readWrongStory = true;
			// On failure the flag is raised and the stored first sentence is returned as the
			// instance itself, not passed through the constructor as on the normal path.
			tempIndex = partStartId[0][0][0];
			return sentences[tempIndex - 1];
		}
	}

	//不在跳转的时候提取sentence，用于“任务部分”
	public static SentencePosition GetFirstMissionId(int timeLineId, int knotId, int smallPartId, int orderId = 1)
	{
		// From the given position, skips over sentences that pass every test below and returns the
		// first that does not. Each skipped line is applied as if played: it is added to the
		// history, and its get-out and put-in items change GameSlot.dataBag, so calling this twice
		// repeats those effects. orderId keeps counting past a small part's end without updating
		// smallPartId, which GetSentence resolves to the same line.
		int tempIndex = 0;
		try
		{
			tempIndex = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
			// The walk stops at a choice (type 2), a mission (type 4), the line before a knot's
			// end, a line with case items, or a line whose IsAllFunctionClose is false.
			while (sentences[tempIndex - 1 + orderId - 1].sentenceType != 2//不是选择环节
				&& sentences[tempIndex - 1 + orderId - 1].sentenceType != 4 //不是故事讯息
				&& !sentences[tempIndex - 1 + orderId - 1].isBeforeEndOfKnot//不是章的末尾
				&& sentences[tempIndex - 1 + orderId - 1].caseItemIdList.Count <= 0//不是分支，不需要查看是否有符合需求的物品等
				&& sentences[tempIndex - 1 + orderId - 1].IsAllFunctionClose//全部关闭的情况
				)
			{

				GameSlot.AddHistorySentence(
					timeLineId,
					knotId,
					sentences[tempIndex - 1 + orderId - 1].speaker,
					sentences[tempIndex - 1 + orderId - 1].Sentence);

				//remove some item by goOutItemId
				if (sentences[tempIndex - 1 + orderId - 1].getOutItemIdList.Count > 0)
				{
					// Only the first id group is used, paired by position with
					// getOutItemLvList[0]; non-positive ids are skipped.
					for (int i = 1; i <= sentences[tempIndex - 1 + orderId - 1].getOutItemIdList[0].Count; i++)
					{
						int curId = sentences[tempIndex - 1 + orderId - 1].getOutItemIdList[0][i - 1];

						if (curId > 0)
						{
							GameSlot.dataBag.RemoveItemBySystem(
								curId,
								sentences[tempIndex - 1 + orderId - 1].getOutItemLvList[0][i - 1]);
						}
					}
				}

				//add some item by putInItemId
				if (sentences[tempIndex - 1 + orderId - 1].putInItemIdList.Count > 0)
				{
					// Only the first put-in group is read, paired by position with
					// putInItemLvList[0].
					for (int i = 1; i <= sentences[tempIndex - 1 + orderId - 1].putInItemIdList[0].Count; i++)
					{
						int curId = sentences[tempIndex - 1 + orderId - 1].putInItemIdList[0][i - 1];

						if (curId > 0)
						{
							int newItemGridId = GameSlot.dataBag.AddItemBySystem(
								curId,
								sentences[tempIndex - 1 + orderId - 1].putInItemLvList[0][i - 1]);
							// A grid id from 1 to 16 counts as placed. Any other result sends the
							// walk to toPart[0], and orderId 0 becomes 1 after the increment
							// below, which is the first line of that part. The remaining put-in
							// items of this line are not processed.
							if (newItemGridId >= 1 && newItemGridId <= 16)
							{
								continue;
							}
							//item not placed: jump by toPart
							timeLineId = sentences[tempIndex - 1 + orderId - 1].toPart[0].x;
							knotId = sentences[tempIndex - 1 + orderId - 1].toPart[0].y;
							smallPartId = sentences[tempIndex - 1 + orderId - 1].toPart[0].z;
							tempIndex = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
							orderId = 0;
							break;
						}
						else if (curId == -2)//经验值（10的整数倍）
						{
							// Id -2 adds its level value to BagExp and -3 adds it to BagEnergy;
							// other non-positive ids do nothing.
							Debug.Log("跳转时经验值增加:" + sentences[tempIndex - 1 + orderId - 1].putInItemLvList[0][i - 1]);
							GameSlot.dataBag.BagExp += sentences[tempIndex - 1 + orderId - 1].putInItemLvList[0][i - 1];
						}
						else if (curId == -3)//increaseYuLiGrow  JumpGrowUp
						{
							GameSlot.dataBag.BagEnergy += sentences[tempIndex - 1 + orderId - 1].putInItemLvList[0][i - 1];
						}
					}
				}

				//chamge orderId by defaultCase（放不下道具已跳转时orderId为0，不再看跳转前的句子）
				if (orderId > 0 && sentences[tempIndex - 1 + orderId - 1].caseItemIdList.Count > 0)
				{
					//get start pos way1
					if (GameSlot.dataBag.HasItemGroupByOr(
						sentences[tempIndex - 1 + orderId - 1].caseItemIdList,
						sentences[tempIndex - 1 + orderId - 1].caseItemLvList) > 0)
					{
						timeLineId = sentences[tempIndex - 1 + orderId - 1].toPart[0].x;
						knotId = sentences[tempIndex - 1 + orderId - 1].toPart[0].y;
						smallPartId = sentences[tempIndex - 1 + orderId - 1].toPart[0].z;
						tempIndex = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
						orderId = 0;
					}
					//get start pos way2
					else
					{
						timeLineId = sentences[tempIndex - 1 + orderId - 1].toPart[0].x;
						knotId = sentences[tempIndex - 1 + orderId - 1].toPart[0].y;
						smallPartId = sentences[tempIndex - 1 + orderId - 1].toPart[0].z;
						tempIndex = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
						orderId = 0;
					}

				}
				// Advances to the next line; after a jump this moves from order 0 to 1.
				orderId += 1;
			}
			// The returned position uses the possibly jumped timeline, knot and small part, since
			// jumps overwrite the parameters.
			return new SentencePosition(timeLineId, knotId, smallPartId, orderId);
		}
		catch
		{
			// Any exception in the walk ends here, such as a jump target outside partStartId.
			// Effects already applied to the bag and history stay.
			Debug.Log("error happenend in jump");
			TextBullet.printErrorInfoBullet("跳转时发生异常！");
		}
		//record read error
		GameSlot.readWrongStory = true;

		return new SentencePosition(1, 1, 1, 1);
	}

	/// <summary>
	/// Counts the sentences of a knot. The last knot of the last timeline runs to the end of the
	/// list. Otherwise the count is the distance to the first later line with a different knotId;
	/// for example, a knot starting at sentence 4 whose next knot starts at 7 gives 3. Bad ids, or
	/// a scan finding no such line, return 1.
	/// </summary>
	public static int GetLargePartLength(int timeLineId, int knotId)
	{
		int length = 1;
		int startIndex = 1;
		try
		{
			startIndex = partStartId[timeLineId - 1][knotId - 1][0];
			if (timeLineId == partStartId.Count && knotId == partStartId[timeLineId - 1].Count)
			{
				length = sentences.Count - startIndex + 1;
			}
			else
			{
				for (int i = startIndex; i <= sentences.Count; i++)
				{
					if (sentences[i - 1].knotId != knotId)
					{
						length = i - startIndex;
						break;
					}
				}
			}
		}
		catch
		{
		}

		return length;
	}

	/// <summary>
	/// Sums GetLargePartLength over every indexed knot whose (timeline, knot) pair appears in
	/// MapDataLib.mdTestSetting.openStoryKnotList.
	/// </summary>
	public static int GetAllFreeLargePartLength()
	{
		int totalLength = 0;
		for (int timeLineId = 1; timeLineId <= partStartId.Count; timeLineId++)
		{
			for (int knotId = 1; knotId <= partStartId[timeLineId - 1].Count; knotId++)
			{
				if (MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(timeLineId, knotId)))
				{
					totalLength += GetLargePartLength(timeLineId, knotId);
				}
			}
		}
		return totalLength;
	}
}

/// <summary>
/// Read-only position record. As GetFirstMissionId fills it, the fourth value is the same orderId
/// that GetSentence takes, counted from the small part's start, not an index into sentences.
/// </summary>
public class SentencePosition
{
	private int _timeLineId;
	private int _knotId;
	private int _smallPartId;
	private int _sentenceId;
	public int timeLineId { get { return _timeLineId; } }
	public int knotId { get { return _knotId; } }
	public int smallPartId { get { return _smallPartId; } }
	public int sentenceId { get { return _sentenceId; } }

	public SentencePosition(int timeLineId1, int knotId1, int smallPartId1, int sentenceId1)
	{
		_timeLineId = timeLineId1;
		_knotId = knotId1;
		_smallPartId = smallPartId1;
		_sentenceId = sentenceId1;
	}
}

/// <summary>
/// Holds an id, a level and two Vector2Int targets. The array always has two slots, which the XML
/// constructor leaves at (0,0).
/// </summary>
public class MapStoryCase
{
	public int id;
	public int lv;
	public Vector2Int[] toPart = new Vector2Int[2];

	//constructor part
	public MapStoryCase()
	{
		id = 0;
		lv = 0;
		toPart[0] = new Vector2Int(0, 0);
		toPart[1] = new Vector2Int(0, 0);
	}

	public MapStoryCase(int id1, int lv1, Vector2Int toPart1, Vector2Int toPart2)
	{
		id = id1;
		lv = lv1;
		toPart[0] = toPart1;
		toPart[1] = toPart2;
	}

	public MapStoryCase(string dataStr)
	{
		XmlDocument xmldoc = new XmlDocument();
		// A null XmlResolver makes LoadXml resolve no external resources such as DTDs.
		xmldoc.XmlResolver = null;
		xmldoc.LoadXml(dataStr);

		// Both the id and lv elements are required. A missing one makes the indexer return null
		// and the access throw, and non-numeric text makes int.Parse throw.
		id = int.Parse(xmldoc.GetElementsByTagName("id")[0].InnerText);
		lv = int.Parse(xmldoc.GetElementsByTagName("lv")[0].InnerText);
	}
}

/// <summary>
/// Item id with a level and a min/max level range, all defaulting to 0.
/// </summary>
public class MapStoryItem
{
	public int id;
	public int lv;
	public int minLv;
	public int maxLv;

	//constructor part
	public MapStoryItem()
	{
		id = 0;
		lv = 0;
		minLv = 0;
		maxLv = 0;
	}

	public MapStoryItem(int id1, int lv1, int minLv1, int maxLv1)
	{
		id = id1;
		lv = lv1;
		minLv = minLv1;
		maxLv = maxLv1;
	}

	public MapStoryItem(string dataStr)
	{
		XmlDocument xmldoc = new XmlDocument();
		xmldoc.XmlResolver = null;
		xmldoc.LoadXml(dataStr);

		// Only id is required; lv, minLv and maxLv keep 0 when their elements are absent.
		id = int.Parse(xmldoc.GetElementsByTagName("id")[0].InnerText);

		if (xmldoc.GetElementsByTagName("lv").Count > 0)
		{
			lv = int.Parse(xmldoc.GetElementsByTagName("lv")[0].InnerText);
		}

		if (xmldoc.GetElementsByTagName("minLv").Count > 0)
		{
			minLv = int.Parse(xmldoc.GetElementsByTagName("minLv")[0].InnerText);
		}

		if (xmldoc.GetElementsByTagName("maxLv").Count > 0)
		{
			maxLv = int.Parse(xmldoc.GetElementsByTagName("maxLv")[0].InnerText);
		}
	}
}
