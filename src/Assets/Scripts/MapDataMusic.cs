/*
 * Parses music settings XML into per-box volume and pan tables, plus restart and fade settings,
 * with one row per "musicBox" element. LoadFromXML first appends a row 0 of defaults: all volumes
 * and pans 0, no restart, link 0 and fade 1.0. It then appends one row per box, so all five lists
 * stay index-aligned with the box number. errorId reports the outcome: 0 after a full load,
 * otherwise the box index being parsed when an exception occurred.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class MapDataMusic
{
    /// <summary>
    /// Each row has GameSound.musicCount slots, and slot j-1 holds music id j.
    /// </summary>
    public List<float[]> volume = new List<float[]>();//[0]=initial setting, [n]={music1,music2,...} music index from 1~n
    public List<float[]> pan = new List<float[]>();//[0]=initial setting, [n]={music1,music2,...} music index from 1~n

    public List<bool> isRestart = new List<bool>();
    public List<int> restartLinkId = new List<int>();//when isRestart is true, we link to the new id ranther than current id. [0]=initial
    public List<float> fadeTime = new List<float>();//[0]=initial setting, [n]={music1,music2,...} music index from 1~n

    public int musicBoxNum;
    /// <summary>
    /// Holds the 1-based box index that failed, or 0 after a full load; a failure before the first
    /// box also leaves 1.
    /// </summary>
    public int errorId;

    /// <summary>
    /// Clears the lists only; musicBoxNum and errorId are not reset here.
    /// </summary>
    private void Init()
    {
        volume.Clear();
        pan.Clear();

        isRestart.Clear();
        restartLinkId.Clear();
        fadeTime.Clear();
    }

    public MapDataMusic()
    {
        Init();
    }
    public MapDataMusic(string str1)
    {
        Init();
        LoadFromXML(str1);
    }

    /// <summary>
    /// Appends to the lists rather than replacing them, so a second call on the same object adds
    /// another row 0 after the earlier rows.
    /// </summary>
    public void LoadFromXML(string str1)
    {
        XmlDocument xl = new XmlDocument();

        try
        {
            xl.LoadXml(str1);
            XmlNodeList mxl = xl.GetElementsByTagName("musicBox");
            musicBoxNum = mxl.Count;
            Debug.Log("musicBoxNum = " + musicBoxNum);

            //load initial data
            volume.Add(new float[GameSound.musicCount]);
            pan.Add(new float[GameSound.musicCount]);
            for (int j = 1; j <= GameSound.musicCount; j++)
            {
                volume[0][j - 1] = 0.0f;
                pan[0][j - 1] = 0.0f;
            }
            isRestart.Add(false);
            restartLinkId.Add(0);
            fadeTime.Add(1.0f);

            //load music box data from 1 to  musicBoxNum
            for (int i = 1; i <= musicBoxNum; i++)
            {
                // Set before parsing so the catch can report which box threw.
                errorId = i;

                // CSV fields are read by position: 1 is music ids, 2 is volumes and 3 is pans,
                // each '#'-separated and matched by position; 4 is the restart flag, 5 the link id
                // and 6 the fade time. Field 0 is not read.
                List<string> str = MyStrFunc.GetSplitStrByCSVFormat(mxl[i-1].InnerText);
                List<float> musicId = MyStrFunc.GetSplitFloatByChar(str[1], '#');
                List<float> musicVolume = MyStrFunc.GetSplitFloatByChar(str[2], '#');
                List<float> musicPan= MyStrFunc.GetSplitFloatByChar(str[3], '#');

                int n = musicId.Count;
                volume.Add(new float[GameSound.musicCount]);
                pan.Add(new float[GameSound.musicCount]);

                for (int j = 1; j <= GameSound.musicCount; j++)
                {
                    volume[i][j - 1] = 0.0f;
                    pan[i][j - 1] = 0.0f;
                    //if music id is listed in this box modify them
                    for (int k = 1; k <= n; k++)
                    {
                        // Example: ids "2#5" with volumes "0.8#0.3" give volume[i][1]=0.8 and
                        // volume[i][4]=0.3; music that is not listed stays 0.
                        if (j == musicId[k - 1])
                        {
                            volume[i][j - 1] = musicVolume[k - 1];
                            pan[i][j - 1] = musicPan[k - 1];
                        }
                    }


                }

                // Only the exact value "t" enables restart; anything else stores link id 0.
                if (str[4] == "t")
                {
                    isRestart.Add(true);
                    restartLinkId.Add(int.Parse(str[5]));
                }
                else
                {
                    isRestart.Add(false);
                    restartLinkId.Add(0);
                }
                // Invariant culture makes "1.5" parse the same on machines whose locale uses a
                // comma decimal separator.
                fadeTime.Add(float.Parse(str[6], System.Globalization.CultureInfo.InvariantCulture));

            }

            errorId = 0;

        }
        catch
        {
            // Rows appended before the exception remain, so the lists can end at different
            // lengths.
            if (errorId == 0) errorId = 1;
        }
    }

}
