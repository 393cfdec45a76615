/*
 * String helpers: line wrapping scaled per language, a typewriter-style reveal driven by a shared
 * countdown, splitting long text into 500-character packs, time formatting, and parsers that turn
 * delimited text into int, float, Rect and vector collections plus joins back with '#'. The
 * parsers share conventions: empty input gives an empty collection, and the 2D and 3D versions
 * split on the outer character and hand each piece to the next-lower parser. Two static fields
 * carry state between calls: aiWordsCD, which speakingLines counts down, and dividedBigStrList,
 * which divideBigStrToLittlePack overwrites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MyStrFunc
{
    /// <summary>
    /// Builds a string of length NUL characters; zero or negative length gives an empty string.
    /// </summary>
    public static string getBlankString(int length)
    {
        string result = "";
        for(int i = 0; i < length; i++)
        {
            result += "\0";
        }
        return result;
    }
    /// <summary>
    /// Inserts a newline after every N characters, where N = round(countPerLine / scale of the
    /// current language): countPerLine 10 gives 10 for index 0 and 20 for index 1.
    /// </summary>
    public static string turnToLines(string str1, int countPerLine)
    {
        int count = 0;
        // The bound is re-read as the string grows, and stopping at Length - 1 means no newline is
        // added at the very end, so "abc" with N = 3 stays "abc".
        for(int i = 1; i <= str1.Length - 1; i++)
        {
            count ++;
            // currentLanguageType indexes the two-entry scale table, so it must be 0 or 1; if N
            // rounds to 0, count never matches and no breaks are inserted.
            if(count == Mathf.RoundToInt((float)countPerLine / languageFontScale[(int)GameStatus.currentLanguageType]) )
            {
                
                str1 = str1.Insert(i, "\n");
                // Steps past the inserted newline so it is not counted toward the next line.
                i ++;
                count = 0;
            }
        }
        return str1;
    }


    /// <summary>
    /// Divisor per language index; 0.5 doubles the characters per line.
    /// </summary>
    public static float[] languageFontScale = new float[2]{1f, 0.5f};

    /// <summary>
    /// Countdown shared by every speakingLines call; while positive it limits how much text is
    /// shown.
    /// </summary>
    public static float aiWordsCD = 0;

    /// <summary>
    /// Wraps like turnToLines, then, while aiWordsCD is positive, returns only the part of the text
    /// revealed so far; call once per frame for a typewriter effect.
    /// </summary>
    public static string speakingLines(string str1, int countPerLine)
    {
        var result = "";
        float tempWordCount = 0;
        int count = 0;
        if(str1.Length == 0)
        {
            return "";
        }
        // Unlike turnToLines this loop runs to Length, so text whose length is a multiple of N
        // gets a trailing newline, e.g. "abc" with N = 3 becomes "abc\n".
        for(int i = 1; i <= str1.Length; i++)
        {
            count ++;
            if(count == Mathf.RoundToInt((float)countPerLine / languageFontScale[(int)GameStatus.currentLanguageType]) )
            {
                
                str1 = str1.Insert(i, "\n");
                i ++;
                count = 0;
            }
        }

        if(aiWordsCD > 0)
        {
            
            // Each call uses up twice the frame time, so the countdown lasts half as many seconds
            // as its starting value.
            aiWordsCD -= Time.deltaTime * 2;
            try
            {
                // The formula simplifies to L - 5 * aiWordsCD with L counting the inserted
                // newlines too: L = 20 and a countdown of 2 show 10 characters, and the reveal
                // grows by 10 characters per second.
                tempWordCount = ((float)str1.Length * (str1.Length * 0.2f - aiWordsCD)) / (str1.Length *0.2f);
                result = str1.Substring(0, Mathf.Max(0, Mathf.Min(Mathf.FloorToInt(tempWordCount), str1.Length)));
                
            }
            catch
            {
                Debug.Log(((float)str1.Length * (str1.Length * 0.2f - aiWordsCD)) / (str1.Length *0.2f));
                Debug.Log(str1.Length);
            }
            
        }
        else
        {
            return str1;
        }
        

        return result;
    }

    public static List<string> dividedBigStrList = new List<string>();
    /// <summary>
    /// Splits text into 500-character packs in dividedBigStrList, e.g. 1200 characters give 3 packs
    /// of 500, 500 and 200; empty text leaves the list empty.
    /// </summary>
    public static void divideBigStrToLittlePack(string strToDivide)
    {
        var packCount = Mathf.CeilToInt((float)strToDivide.Length / 500);
        dividedBigStrList.Clear();
        if(packCount == 0)
            return;
        for(int i = 1; i <= packCount - 1; i++)
        {
            dividedBigStrList.Add(strToDivide.Substring((i - 1) * 500, 500));
        }
        // The last pack takes the remainder, from 1 to 500 characters.
        dividedBigStrList.Add(strToDivide.Substring((packCount - 1) * 500));
    }

    /// <summary>
    /// Appends '#' after every number, so [1, 2] gives "1#2#"; GetSplitIntByChar reads this back
    /// because the empty piece after the last '#' fails to parse and ends the loop.
    /// </summary>
    public static string ListIntCombineStr(List<int> listint)
    {
        string str = "";
        for(int i = 1;i <= listint.Count;i ++)
        {
            str += listint[i - 1] + "#";
        }
        return str;
    }

    /// <summary>
    /// Drops the seconds and shows hours only when nonzero, e.g. 3725.9 gives 1 hour 2 minutes with
    /// the unit words from the literals.
    /// </summary>
    public static string GetPlayTimeByFloat(float trueSec)
    {
        int min = 0;
        int hour = 0;
        min = (Mathf.FloorToInt(Mathf.FloorToInt(trueSec)/60))%60;
        hour = Mathf.FloorToInt(Mathf.FloorToInt(trueSec)/60/60);
        if(hour > 0)
        {
            return hour +"小时" + min +"分钟";
        }
        else
        {
            return min +"分钟";
        }

    }

    /// <summary>
    /// Formats as hours:minutes'seconds''hundredths, leaving out leading zero units; only the
    /// hundredths are zero-padded, e.g. 65.5 gives "1'5''50".
    /// </summary>
    public static string GetRecordTimeByFloat(float trueSec)
    {
        int sec = 0;
        int min = 0;
        int hour = 0;
        string centiSec = "";
        int intCentiSec = 0;
        intCentiSec = Mathf.FloorToInt((trueSec - Mathf.FloorToInt(trueSec)) * 100);
        if(intCentiSec < 10)
        {
            centiSec = "0" + intCentiSec;
        }
        else
        {
            centiSec = intCentiSec + "";
        }
        sec = Mathf.FloorToInt(trueSec)%60;
        min = (Mathf.FloorToInt(Mathf.FloorToInt(trueSec)/60))%60;
        hour = Mathf.FloorToInt(Mathf.FloorToInt(trueSec)/60/60);
        if(hour > 0)
        {
            return hour + ":"+ min + "'" + sec + "''"+ centiSec;
        }
        else if(min > 0)
        {
            return min + "'" + sec + "''" + centiSec;
        }
        else
        {
            return sec + "''" + centiSec;
        }
        
    }
    
    /// <summary>
    /// Splits one CSV line on commas outside double quotes, e.g. a,"b,c",d gives a, b,c and d;
    /// doubled quotes inside a field are kept as two characters.
    /// </summary>
    public static List<string> GetSplitStrByCSVFormat(string dataStr)
    {
        List<string> result = new List<string>();
        if(dataStr == "")
        {
            return result;
        }

        // j is the 1-based start of the current field; each quote flips whether commas are being
        // ignored.
        int j = 1;
        bool strWaitEnd = false;
        for(int i = 1; i <= dataStr.Length; i ++)
        {
            if(dataStr[i - 1] == '\"')
            {
                strWaitEnd = !strWaitEnd;
            }
            else if(dataStr[i - 1] == ',' && !strWaitEnd)
            {
                result.Add(ClearQuoteOfStr(dataStr.Substring(j - 1, i - j)));
                j = i + 1;
            }
        }
        // The text after the last comma is always added, so a trailing comma yields a final empty
        // field.
        result.Add(ClearQuoteOfStr(dataStr.Substring(j - 1, dataStr.Length + 1 - j)));
        return result;
    }

    /// <summary>
    /// Removes one pair of quotes only when the string both starts and ends with a quote; other
    /// strings are returned unchanged.
    /// </summary>
    public static string ClearQuoteOfStr(string str)
    {
        if(str == "")
        {
            return str;
        }
        if(str[0] == '\"' && str[str.Length - 1] == '\"')
        {
            return str.Substring(1, str.Length - 2); 
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// Reads numbers and inclusive ranges, e.g. "1,3-5" with ',' and '-' gives [1, 3, 4, 5]; a
    /// range with start above end adds nothing, anything after a second range character is ignored,
    /// and bad numbers throw.
    /// </summary>
    public static List<int> GetSplitIntListByRangeFormat(string dataStr, char c_part, char c_range)
    {
        List<int> result = new List<int>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c_part);
        for(int i = 1; i <= parts.Length; i++) 
        {
            var rangeInfo = parts[i - 1].Split(c_range);
            if(rangeInfo.Length == 1)
            {
                result.Add(int.Parse(rangeInfo[0]));
            }
            else
            {
                int start = int.Parse(rangeInfo[0]);
                int end = int.Parse(rangeInfo[1]);
                for(int j = start; j <= end; j++)
                {
                    result.Add(j);
                }
            }
        }
        return result;
    }

    
    /// <summary>
    /// Each part is "x" c2_part then a y value or y range, e.g. "1:2-4;5:7" with ';', ':' and '-'
    /// gives (1,2), (1,3), (1,4), (5,7).
    /// </summary>
    public static List<Vector2Int> GetSplitVector2IntListByRangeFormat(string dataStr, char c1_part, char c2_part, char c_range)
    {
        List<Vector2Int> result = new List<Vector2Int>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c1_part);
        for(int i = 1; i <= parts.Length; i++) 
        {
            var parts2 = parts[i - 1].Split(c2_part);
            if(parts2.Length < 2)
            {
                // The first part without both pieces ends parsing, and any parts after it are
                // dropped.
                break;
            }
            var x = int.Parse(parts2[0]);
            var rangeInfo = parts2[1].Split(c_range);
            if(rangeInfo.Length == 1)
            {
                result.Add(new Vector2Int(x, int.Parse(parts2[1])));
            }
            else
            {
                int start = int.Parse(rangeInfo[0]);
                int end = int.Parse(rangeInfo[1]);
                for(int j = start; j <= end; j++)
                {
                    result.Add(new Vector2Int(x ,j));
                }
            }
        }
        return result;
    }




    public static List<string> GetSplitStringByChar(string dataStr, char c = ',')
    {
        List<string> result = new List<string>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c);
        for(int i = 1; i <= parts.Length; i++) 
        {
            try
            {
                result.Add(parts[i - 1]);
            }
            catch
            {
                return result;
            }
        }
        return result;
    }

    /// <summary>
    /// Stops at the first piece that is not an integer and returns what came before it, e.g.
    /// "1#2#x#3" gives [1, 2].
    /// </summary>
    public static List<int> GetSplitIntByChar(string dataStr, char c = '#')
    {
        List<int> result = new List<int>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c);
        for(int i = 1; i <= parts.Length; i++) 
        {
            try
            {
                result.Add(int.Parse(parts[i - 1]));
            }
            catch
            {
                return result;
            }
        }
        return result;
    }
    /// <summary>
    /// Reads x, y, width and height in that order; a piece that is not an integer or fewer than
    /// four values give the default Rect, and extra values are ignored.
    /// </summary>
    public static Rect GetRectByChar(string dataStr, char c = '#')
    {
        Rect result = new Rect();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c);
        List<int> tempList = new List<int>();
        for(int i = 1; i <= parts.Length; i++) 
        {
            try
            {
                tempList.Add(int.Parse(parts[i - 1]));
            }
            catch
            {
                return result;
            }
        }
        if(tempList.Count >= 4)
        result = new Rect(tempList[0], tempList[1], tempList[2], tempList[3]);
        return result;
    }

    /// <summary>
    /// An empty outer piece, as in "1#2||3", yields an empty inner list, so list positions still
    /// match the pieces.
    /// </summary>
    public static List<List<int>> Get2DSplitIntListBy2Char(string dataStr, char charOfOr, char charOfAnd)
    {
        List<List<int>> result = new List<List<int>>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(charOfOr);
        for(int i = 1; i <= parts.Length; i++) 
        {   
            result.Add(new List<int>());
            result[i - 1] = GetSplitIntByChar(parts[i - 1], charOfAnd);
        }
        return result;
    }

    /// <summary>
    /// float.Parse follows the current culture's number format, so the decimal separator depends on
    /// it; the first piece that fails to parse ends the list.
    /// </summary>
    public static List<float> GetSplitFloatByChar(string dataStr, char c)
    {
        List<float> result = new List<float>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c);
        for(int i = 1; i <= parts.Length; i++) 
        {
            try
            {
                result.Add(float.Parse(parts[i - 1]));
            }
            catch
            {
                return result;
            }
        }
        return result;
    }
    public static List<List<float>> Get2DSplitFloatListBy2Char(string dataStr, char c1, char c2)
    {
        List<List<float>> result = new List<List<float>>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c1);
        for(int i = 1; i <= parts.Length; i++) 
        {   
            result.Add(new List<float>());
            result[i - 1] = GetSplitFloatByChar(parts[i - 1], c2);
        }
        return result;
    }
    public static List<List<List<float>>> Get3DSplitFloatListBy3Char(string dataStr, char c1, char c2, char c3)
    {
        List<List<List<float>>> result = new List<List<List<float>>>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(c1);
        for(int i = 1; i <= parts.Length; i++) 
        {   
            result.Add(new List<List<float>>());
            result[i - 1] = Get2DSplitFloatListBy2Char(parts[i - 1], c2, c3);
        }
        return result;
    }
    /// <summary>
    /// Reads pairs, e.g. "1#2,3#4" gives (1,2), (3,4); the first piece without two values ends
    /// parsing, so a trailing separator is tolerated, while bad numbers throw.
    /// </summary>
    public static List<Vector2Int> GetSplitVector2IntListBy2Char(string dataStr, char char1 = ',', char char2 = '#')
    {
        List<Vector2Int> result = new List<Vector2Int>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(char1);
        for(int i = 1; i <= parts.Length; i++) 
        {
            var parts2 = parts[i - 1].Split(char2);
            if(parts2.Length < 2)
            {
                return result;
            }
            
            result.Add(new Vector2Int(int.Parse(parts2[0]), int.Parse(parts2[1])));
        }
        return result;
    }
    /// <summary>
    /// With the defaults, "1#2&amp;3#4|5#6" gives [[(1,2), (3,4)], [(5,6)]].
    /// </summary>
    public static List<List<Vector2Int>> Get2DSplitVector2IntListBy3Char(string dataStr, char charOfOr = '|', char charOfAnd = '&', char char3 = '#')
    {
        List<List<Vector2Int>> result = new List<List<Vector2Int>>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(charOfOr);
        for(int i = 1; i <= parts.Length; i ++)
        {
            result.Add(new List<Vector2Int>());
            result[i - 1] = GetSplitVector2IntListBy2Char(parts[i - 1], charOfAnd, char3);
        }
        return result;
    }

    /// <summary>
    /// Same as the pair reader, but each piece needs three values.
    /// </summary>
    public static List<Vector3Int> GetSplitVector3IntListBy2Char(string dataStr, char char1 = ',', char char2 = '#')
    {
        List<Vector3Int> result = new List<Vector3Int>();
        if(dataStr == "")
        {
            return result;
        }
        var parts = dataStr.Split(char1);
        for(int i = 1; i <= parts.Length; i++) 
        {
            var parts2 = parts[i - 1].Split(char2);
            if(parts2.Length < 3)
            {
                return result;
            }
            
            result.Add(new Vector3Int(int.Parse(parts2[0]), int.Parse(parts2[1]), int.Parse(parts2[2])));
        }
        return result;
    }
    

    /// <summary>
    /// id is 1-based, so ("abc", 2, 'x') gives "axc"; an id outside 1..Length returns an unchanged
    /// copy.
    /// </summary>
    public static string ChangeStrChar(string str, int id, char newChar)
    {
        string result = "";
        for(int i = 1; i <= str.Length; i++)
        {
            if(i != id)
            {
                result += str[i - 1].ToString();
            }
            else
            {
                result += newChar.ToString();
            }
        }
        return result;
    }
    /// <summary>
    /// Fewer than two pieces, including empty input, give (0, 0); extra pieces are ignored and bad
    /// numbers throw.
    /// </summary>
    public static Vector2Int GetVector2IntByChar(string dataStr, char c1 = '#')
    {
        Vector2Int result;
        result = new Vector2Int();
        var parts = dataStr.Split(c1);
        if(parts.Length < 2)
        {
            result = Vector2Int.zero;
        }
        else
        {
            result = new Vector2Int(int.Parse(parts[0]), int.Parse(parts[1]));
        }
        return result;
    }

    public static Vector3Int GetVector3IntByChar(string dataStr, char c1 = '#')
    {
        Vector3Int result;
        result = new Vector3Int();
        var parts = dataStr.Split(c1);
        if(parts.Length < 3)
        {
            result = Vector3Int.zero;
        }
        else
        {
            result = new Vector3Int(int.Parse(parts[0]), int.Parse(parts[1]),  int.Parse(parts[2]));
        }
        return result;
    }

    /// <summary>
    /// Joins with '#' between items and none at the end, the form GetSplitIntByChar reads back.
    /// </summary>
    public static string IntListString(List<int> intList)
    {
        string result = "";
        for(int i = 1; i <= intList.Count; i++) 
        {
            result += intList[i -1];
            if(i < intList.Count)
            {
                result += "#";
            }
        }
        return result;
    }

    public static string FloatListString(List<float> floatList)
    {
        string result = "";
        for(int i = 1; i <= floatList.Count; i++) 
        {
            result += floatList[i -1];
            if(i < floatList.Count)
            {
                result += "#";
            }
        }
        return result;
    }

    /// <summary>
    /// An item that itself contains '#' comes back as several items when split again.
    /// </summary>
    public static string StringListString(List<string> stringList)
    {
        string result = "";
        for(int i = 1; i <= stringList.Count; i++) 
        {
            result += stringList[i -1];
            if(i < stringList.Count)
            {
                result += "#";
            }
        }
        return result;
    }

    /// <summary>
    /// Collects each run of ASCII digits as a number, e.g. "ab12c3" gives [12, 3]; a minus sign is
    /// not read, so "-5" gives [5], and a run too long for int throws.
    /// </summary>
    public static List<int> DragNumberFromStr(string str)
    {
        List<int> result = new List<int>();
        string tempStr = "";
        for(int i = 1; i <= str.Length; i++) 
        {
            if(str[i - 1] >= '0' && str[i - 1] <= '9')
            {
                tempStr += str[i - 1];
            }
            else if(tempStr != "")
            {
                result.Add(int.Parse(tempStr));
                tempStr = "";
            }
        }
        if(tempStr != "")
        {
            result.Add(int.Parse(tempStr));
        }
        return result;
    }

    /// <summary>
    /// Picks one of six rhythm patterns at random; every pattern sums to 0.5, and Random.Range with
    /// int bounds excludes 6.
    /// </summary>
    public static List<float> getTempoList_4_4()
    {
        List<float>[] tempoBag = new List<float>[6];
        for(int i = 1; i <= 6; i++)
        {
            tempoBag[i - 1] = new List<float>();
        }
       
        tempoBag[0].Add(0.5f);

        tempoBag[1].Add(0.25f);
        tempoBag[1].Add(0.25f);

        tempoBag[2].Add(0.25f);
        tempoBag[2].Add(0.125f);
        tempoBag[2].Add(0.125f);
       

        tempoBag[3].Add(0.125f);
        tempoBag[3].Add(0.125f);
        tempoBag[3].Add(0.25f);
        

        tempoBag[4].Add(0.125f);
        tempoBag[4].Add(0.25f);
        tempoBag[4].Add(0.125f);
       

        tempoBag[5].Add(0.125f);
        tempoBag[5].Add(0.125f);
        tempoBag[5].Add(0.125f);
        tempoBag[5].Add(0.125f);
        
        return tempoBag[UnityEngine.Random.Range(0, 6)];
    }

    /// <summary>
    /// Picks one of twelve patterns; each sums to 1.2, and bag 0 is filled last, which does not
    /// change the choice.
    /// </summary>
    public static List<float> getTempoList_3_4()
    {
        List<float>[] tempoBag = new List<float>[12];
        for(int i = 1; i <= 12; i++)
        {
            tempoBag[i - 1] = new List<float>();
        }   
        tempoBag[1].Add(0.4f);
        tempoBag[1].Add(0.8f);

        tempoBag[2].Add(0.8f);
        tempoBag[2].Add(0.4f);

        tempoBag[3].Add(0.4f);
        tempoBag[3].Add(0.4f);
        tempoBag[3].Add(0.4f);

        tempoBag[4].Add(0.2f);
        tempoBag[4].Add(0.2f);
        tempoBag[4].Add(0.8f);

        tempoBag[5].Add(0.8f);
        tempoBag[5].Add(0.2f);
        tempoBag[5].Add(0.2f);

        tempoBag[6].Add(0.2f);
        tempoBag[6].Add(0.2f);
        tempoBag[6].Add(0.4f);
        tempoBag[6].Add(0.4f);

        tempoBag[7].Add(0.4f);
        tempoBag[7].Add(0.2f);
        tempoBag[7].Add(0.2f);
        tempoBag[7].Add(0.4f);

        tempoBag[8].Add(0.4f);
        tempoBag[8].Add(0.4f);
        tempoBag[8].Add(0.2f);
        tempoBag[8].Add(0.2f);

        tempoBag[9].Add(0.2f);
        tempoBag[9].Add(0.2f);
        tempoBag[9].Add(0.2f);
        tempoBag[9].Add(0.2f);
        tempoBag[9].Add(0.4f);

        tempoBag[10].Add(0.2f);
        tempoBag[10].Add(0.2f);
        tempoBag[10].Add(0.4f);
        tempoBag[10].Add(0.2f);
        tempoBag[10].Add(0.2f);

        tempoBag[11].Add(0.4f);
        tempoBag[11].Add(0.2f);
        tempoBag[11].Add(0.2f);
        tempoBag[11].Add(0.2f);
        tempoBag[11].Add(0.2f);

        tempoBag[0].Add(0.2f);
        tempoBag[0].Add(0.2f);
        tempoBag[0].Add(0.2f);
        tempoBag[0].Add(0.2f);
        tempoBag[0].Add(0.2f);
        tempoBag[0].Add(0.2f);
        return tempoBag[UnityEngine.Random.Range(0, 12)];
    }


    
}
