/*
 * Loads per-level experience needs and maximum energy from XML and precomputes the cumulative
 * experience needed to reach each level.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml;

public class MapDataBag
{
    public int maxLevel;
    public int errorId =0;

    public List<int> expNeed = new List<int>();
    public List<int> maxEnergy = new List<int>();
    public List<int> expNeedSum = new List<int>();

    public MapDataBag()
    {
        expNeed.Clear();
        maxEnergy.Clear();
        expNeedSum.Clear();
    }

    public MapDataBag(string dataStr)
    {
        LoadFromStr(dataStr);
    }

    public void LoadFromStr(string dataStr)
    {
        XmlDocument xml = new XmlDocument();
        // LoadXml runs before the try block, so malformed XML propagates to the caller instead of
        // setting errorId.
        xml.LoadXml(dataStr);
        expNeed.Clear();
        maxEnergy.Clear();
        expNeedSum.Clear();

        try
        {
            // The level count is the number of expNeed elements. The maxEnergy elements are read
            // by the same index, so there must be at least that many.
            maxLevel = xml.GetElementsByTagName("expNeed").Count;
            Debug.Log("maxLevel="+maxLevel);
            for (int i = 1; i <= maxLevel; ++i)
            {
                expNeed.Add(int.Parse(xml.GetElementsByTagName("expNeed")[i - 1].InnerText));
                maxEnergy.Add(int.Parse(xml.GetElementsByTagName("maxEnergy")[i - 1].InnerText));
            }

            // expNeedSum[k] is the sum of the first k needs; for example, expNeed [10, 20, 30]
            // gives [0, 10, 30]. The last level's own need is not added.
            expNeedSum.Add(0);
            for (int i = 1; i <= maxLevel - 1; ++i)
            {
                int sum = 0;
                for (int j = 1; j <= i; ++j)
                {
                    sum += expNeed[j - 1];
                }
                expNeedSum.Add(sum);
            }
        }
        catch
        {
            errorId = 1;
            TextBullet.printErrorInfoBullet("bag data wrong in load MapDataBag.");
        }
    }

    public void Output()
    {
        string outputStr = "";
        for (int i = 1; i <= maxLevel; ++i)
        {
            outputStr += expNeed[i - 1] + "," + maxEnergy[i - 1] + "," + expNeedSum[i - 1] + "\n";
        }

        Debug.Log(outputStr);
    }
}
