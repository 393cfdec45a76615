/*
 * Records an integer "reach" value and an integer "complete" value for every knot of every story
 * timeline, in two parallel jagged lists sized from MapStory.partStartId. A fresh state opens only
 * the first knot. A state rebuilt from a saved string is parsed and then padded to the current
 * story size. The saved form is "reach|complete", with timelines joined by ',' and knots by '#'.
 * Every setter flags the ending list and the ending tree to refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryCompleteState
{
    /// <summary>
    /// Indexed as [timeline-1][knot-1]; both ids passed to the accessors are 1-based.
    /// </summary>
    private List<List<int>> reach;

    private List<List<int>> complete;

    public int GetReachValue(int timeLineId, int knotId)
    {
        return reach[timeLineId - 1][knotId - 1];
    }

    public int GetCompleteValue(int timeLineId, int knotId)
    {
        return complete[timeLineId - 1][knotId - 1];
    }

    public void SetReachValue(int timeLineId, int knotId, int newValue)
    {
        // The refresh flags are raised on every write, even when the value is unchanged.
        reach[timeLineId - 1][knotId - 1] = newValue;
        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }

    public void SetCompleteValue(int timeLineId, int knotId, int newValue)
    {
        complete[timeLineId - 1][knotId - 1] = newValue;
        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }

    private void Init()
    {
        reach = new List<List<int>>();
        complete = new List<List<int>>();
    }

    public StoryCompleteState()
    {
        Init();
        for (int i = 1; i <= MapStory.partStartId.Count; i++)
        {
            reach.Add(new List<int>());
            complete.Add(new List<int>());
            for (int j = 1; j <= MapStory.partStartId[i - 1].Count; j++)
            {
                reach[i - 1].Add(0);
                complete[i - 1].Add(0);
            }
        }
        // A fresh state can reach only knot 1 of timeline 1.
        reach[0][0] = 1;
    }

    /// <summary>
    /// Marks knots 1 to 44 of timeline 1 as both reached and complete, so that timeline needs at
    /// least 44 knots.
    /// </summary>
    public void OpenKnotsOfOldVersion()
    {
        for (int j = 1; j <= 44; j++)
        {
            reach[0][j - 1] = 1;
            complete[0][j - 1] = 1;
        }
    }

    public StoryCompleteState(string dataStr)
    {
        Init();
        // DataStr is logged three times: after Init, when the empty lists give "|", then after
        // parsing, then after padding. This shows what padding added.
        Debug.Log(DataStr);
        Load(dataStr);
        Debug.Log(DataStr);
        CheckStateLength();
        Debug.Log(DataStr);
    }

    private void Load(string dataStr)
    {
        // Expects two '|'-separated parts and parses them with the same separators that DataStr
        // writes, so a saved string reads back into the same layout.
        string[] parts = dataStr.Split('|');
        reach = MyStrFunc.Get2DSplitIntListBy2Char(parts[0], ',', '#');
        complete = MyStrFunc.Get2DSplitIntListBy2Char(parts[1], ',', '#');
    }

    private void CheckStateLength()
    {
        // Pads missing timelines and knots with 0 so that an older save fits a larger story; extra
        // entries are never removed. The count covers both lists, so one new knot adds 2.
        int addedCount = 0;
        for (int i = 1; i <= MapStory.partStartId.Count; i++)
        {
            if (i > reach.Count)
            {
                reach.Add(new List<int>());
            }
            if (i > complete.Count)
            {
                complete.Add(new List<int>());
            }
            for (int j = 1; j <= MapStory.partStartId[i - 1].Count; j++)
            {
                if (j > reach[i - 1].Count)
                {
                    reach[i - 1].Add(0);
                    addedCount++;
                }
                if (j > complete[i - 1].Count)
                {
                    complete[i - 1].Add(0);
                    addedCount++;
                }
            }
        }
        if (addedCount > 0)
        {
            TextBullet.printErrorInfoBullet("补充了新节点" + addedCount + "个");
        }
    }

    public void FullStoryState()
    {
        // Loops over reach's shape and indexes complete with the same indices.
        for (int i = 1; i <= reach.Count; i++)
        {
            for (int j = 1; j <= reach[i - 1].Count; j++)
            {
                reach[i - 1][j - 1] = 1;
                complete[i - 1][j - 1] = 1;
            }
        }
    }

    public string DataStr
    {
        get
        {
            return DataStr_reach + "|" + DataStr_complete;
        }
    }

    /// <summary>
    /// For example, reach [[1,0],[0]] gives "1#0,0", and with an equal complete list DataStr gives
    /// "1#0,0|1#0,0".
    /// </summary>
    public string DataStr_reach
    {
        get
        {
            string text = "";
            for (int i = 1; i <= reach.Count; i++)
            {
                for (int j = 1; j <= reach[i - 1].Count; j++)
                {
                    text += reach[i - 1][j - 1].ToString();
                    if (j < reach[i - 1].Count)
                    {
                        text += "#";
                    }
                }
                if (i < reach.Count)
                {
                    text += ",";
                }
            }
            return text;
        }
    }

    public string DataStr_complete
    {
        get
        {
            string text = "";
            for (int i = 1; i <= complete.Count; i++)
            {
                for (int j = 1; j <= complete[i - 1].Count; j++)
                {
                    text += complete[i - 1][j - 1].ToString();
                    if (j < complete[i - 1].Count)
                    {
                        text += "#";
                    }
                }
                if (i < complete.Count)
                {
                    text += ",";
                }
            }
            return text;
        }
    }
}
