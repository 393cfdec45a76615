/*
 * Models one survey question: a title, a maximum number of selections, the choice texts and a
 * parallel list of 0/1 states. The XML constructor fills choices from the "l" element's CSV and
 * sizes the states to match, all set to 0. Choose toggles a choice while enforcing maxChoiceCount.
 * The other members read the states for display, saving (ResultStr) and upload.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
public class MapDataSurveyQuestion
{
    public string title = "";

    public int maxChoiceCount = 1;
    public List<string> chooseList = new List<string>();
    public List<int> chooseState = new List<int>();//0=not select 1=selected

    public string OutputStr
    {
        get
        {
            string str = "";
            // Debug form: title, max count, then every choice and every state, each followed by
            // '#'.
            str = str + title + "," + maxChoiceCount + ",";
            for (int i = 1; i <= chooseList.Count; i++)
            {
                str = str + chooseList[i - 1] + "#";
            }
            for (int i = 1; i <= chooseState.Count; i++)
            {
                str = str + chooseState[i - 1] + "#";
            }
            return str;
        }
    }

    /// <summary>
    /// Example: states [0,1,0] give "0#1#0"; an empty list gives "".
    /// </summary>
    public string ResultStr
    {
        get
        {
            string str = "";
            for (int i = 1; i <= chooseState.Count; i++)
            {
                str += chooseState[i - 1];
                if (i< chooseState.Count)
                {
                    str += "#";
                }
            }
            return str;
        }
    }

    /// <summary>
    /// Returns the choice texts whose state equals 1, in list order.
    /// </summary>
    public List<string> ChooseUploadList
    {
        get
        {
            List<string> list = new List<string>();
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] == 1)
                {
                    list.Add(chooseList[i - 1]);
                }
            }
            return list;
        }
    }

    public string ChooseUploadListStr
    {
        get
        {
            string str = "";
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] == 1)
                {
                    // Each selected text is followed by ';', e.g. "A;C;" when the first and third
                    // choices are selected.
                    str = str + chooseList[i - 1] +";";
                }
            }
            return str;
        }
    }

    /// <summary>
    /// Counts any positive state, while Choose and the upload lists test for exactly 1.
    /// </summary>
    public bool HasChoosed
    {
        get
        {
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public int HasChooseCount
    {
        get
        {
            int n = 0;
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] > 0)
                {
                    n=n+1;
                }
            }
            return n;
        }
    }

    public bool CanChooseMore
    {
        get
        {
            if (HasChooseCount< maxChoiceCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// position is 1-based; values outside 1..chooseState.Count throw.
    /// </summary>
    public void Choose(int position)
    {
        
        //unchoose if chosen
        
        if (chooseState[position - 1] == 1)
        {
            chooseState[position - 1] = 0;
            Debug.Log("remove choice at "+position);
        }
        else
        {
            //can chhose more
            if (CanChooseMore)
            {
                chooseState[position - 1] = 1;
                Debug.Log("make choice at " + position);

            }
            else//change choice
            {
                // When already at the limit, all selections are cleared before the new one is set.
                // With maxChoiceCount 1 this works like a radio button; with a limit of 3, picking
                // a fourth leaves only the new one selected. With a limit of 0, one choice is
                // still set.
                for (int i = 1; i <= chooseState.Count; i++)
                {
                    if (chooseState[i - 1] == 1)
                    {
                        chooseState[i - 1] = 0;
                        
                    }
                }
                Debug.Log("clear and then make choice at " + position);
                chooseState[position - 1] = 1;
            }
        }
        
        
    }

    private void Init()
    {
        chooseList.Clear();
        chooseState.Clear();
    }

    public MapDataSurveyQuestion()
    {
        Init();
    }

    public MapDataSurveyQuestion(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }

    /// <summary>
    /// There is no try here: a missing "t", "c" or "l" element, or a non-numeric count, throws to
    /// the caller.
    /// </summary>
    private void LoadFromStr(string dataStr)
    {
        XmlDocument xl = new XmlDocument();

        xl.LoadXml(dataStr);
        title = xl.GetElementsByTagName("t")[0].InnerText;// xml get node by tag name
        maxChoiceCount = int.Parse(xl.GetElementsByTagName("c")[0].InnerText);// xml get node by tag name
        string choice =  xl.GetElementsByTagName("l")[0].InnerText;// xml get node by tag name
        chooseList= MyStrFunc.GetSplitStrByCSVFormat(choice);

        InitChoice();
    }

    /// <summary>
    /// Resets the states to one 0 per choice, keeping both lists the same length.
    /// </summary>
    private void InitChoice()
    {
        chooseState.Clear();
        for (int i = 1; i <= chooseList.Count; i++)
        {
            chooseState.Add(0);
        }
    }


}
