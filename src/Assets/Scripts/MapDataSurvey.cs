/*
 * Holds a paged survey: questions are parsed from "e" elements, and currentPage, counted from 1,
 * selects one of them. Each question's choice states are saved to and restored from PlayerPrefs as
 * a single string. Loading from a string also restores saved answers and reads a completion flag
 * into GameSlot.HasCompleteSurvey. ResultStr and LoadSurveyData share one format: questions are
 * separated by ',' and each question's states by '#'.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;



public class MapDataSurvey
{
    public int errorId;//error,0=ok 1=xml error

    public List<MapDataSurveyQuestion> questions = new List<MapDataSurveyQuestion>();
    /// <summary>
    /// Valid values are 1..questions.Count, and nothing here clamps it.
    /// </summary>
    public int currentPage = 1;
    public MapDataSurveyQuestion CurrentQuestion
    {
        get
        {
            // Throws if the list is empty or currentPage is out of range.
            return questions[currentPage - 1];
        }
    }


    public bool IsFirstPage
    {
        get
        {
            if (currentPage == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool IsLastPage
    {
        get
        {
            // With no questions this is false even on page 1.
            if (currentPage == questions.Count)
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
    /// Returns true for an empty list.
    /// </summary>
    public bool HasAllChoosed
    {
        get
        {
            for (int i = 1; i <= questions.Count; i++)
            {
                if (!questions[i - 1].HasChoosed)
                {
                    return false;
                }
            }
            return true;
        }
    }


    public string CurrentPageStr
    {
        get
        {
            return (currentPage + "/" + questions.Count);
        }
    }

    private void Init()
    {
        questions.Clear();
    }

    public MapDataSurvey()
    {
        Init();
    }

    public MapDataSurvey(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }

    /// <summary>
    /// A question with malformed XML throws out of its constructor into this catch, which also
    /// skips LoadSurveyData; questions parsed before it are kept.
    /// </summary>
    private void LoadFromStr(string dataStr)
    {
        XmlDocument xl = new XmlDocument();

        try
        {
            xl.LoadXml(dataStr);
            int n = xl.GetElementsByTagName("e").Count;

            for (int i = 1; i <= n; i++)
            {
                questions.Add(new MapDataSurveyQuestion(xl.GetElementsByTagName("e")[i - 1].OuterXml));
            }

            LoadSurveyData();
        }
        catch
        {
            errorId = 1;
        }

    }

    public void Output()
    {
        string str = "";
        for (int i = 1; i <= questions.Count; i++)
        {
            str = str + questions[i - 1].OutputStr + "\n";
            Debug.Log("questions[i - 1].chooseState.Count=" + questions[i - 1].chooseState.Count);
        }
        Debug.Log(str);
    }

    public string ResultStr
    {
        get
        {
            string str = "";
            for (int i = 1; i <= questions.Count; i++)
            {
                // Example: states [0,1,0] and [1,1] give "0#1#0,1#1".
                str += questions[i - 1].ResultStr;
                if (i < questions.Count)
                {
                    str += ",";
                }
            }
            return str;
        }
    }

    /// <summary>
    /// Writes only the answer states; the completion flag read in LoadSurveyData is not set here.
    /// </summary>
    public void SaveSurveyData()
    {
        PlayerPrefs.SetString("survey_result", ResultStr);
        Debug.Log(ResultStr);
    }

    public void LoadSurveyData()
    {
        //load result
        try
        {
            string dataStr = PlayerPrefs.GetString("survey_result");
            string[] strList = dataStr.Split(',');
            // The i-th chunk fills the i-th question by position, so saved answers line up only
            // while question order and choice counts match the save.
            for (int i = 1; i <= strList.Length; i++)
            {
                List<int> result = MyStrFunc.GetSplitIntByChar(strList[i - 1], '#');

                // A chunk with more values than the question has choices, or more chunks than
                // there are questions, throws here. Values already copied stay, and the loop
                // continues with the next chunk.
                try
                {
                    for (int j = 1; j <= result.Count; j++)
                    {
                        questions[i - 1].chooseState[j - 1] = result[j - 1];
                    }
                }catch
                {
                    Debug.Log("检测到损坏的存档");
                    
                }
            }
        }
        catch
        {
            //new save need data for migration
            Debug.Log("调查问卷存档不存在");
            
        }

        //load if is finished
        try
        {
            // PlayerPrefs.GetInt returns 0 when the key is absent, so a missing flag reads as not
            // completed.
            int completeInt = PlayerPrefs.GetInt("HasCompleteSurvey");
            Debug.Log("completeInt=" + completeInt);
            if (completeInt == 1)
            {
                GameSlot.HasCompleteSurvey = true;
            }
            else
            {
                GameSlot.HasCompleteSurvey = false;
            }
            Debug.Log("GameSlot.HasCompleteSurvey=" + GameSlot.HasCompleteSurvey);
        }
        catch
        {
            //no save need
            Debug.Log("之前问卷未完成");
            
        }


    }
}
