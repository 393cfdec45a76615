/*
 * Parses every "knot" element into a MapDataStoryKnotUnit and numbers the knots 1..n in document
 * order. It starts a new group whenever a knot's timeline id differs from the previous one. id,
 * title, endingType and officialSlot are parallel lists of lists: the outer index is the group and
 * the inner index is the knot's position within it.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class MapDataStoryKnotLib
{
    public List<MapDataStoryKnotUnit> knotList;
    public List<List<int>> id;
    public List<List<string>> title;
    public List<List<int>> endingType;
    public List<List<MapDataOfficialSlot>> officialSlot;
    public int errorId;

    private void Init()
    {
        knotList = new List<MapDataStoryKnotUnit>();
        id = new List<List<int>>();
        title = new List<List<string>>();
        endingType = new List<List<int>>();
        officialSlot = new List<List<MapDataOfficialSlot>>();
        errorId = 0;
    }
    public MapDataStoryKnotLib()
    {
        Init();
    }
    public MapDataStoryKnotLib(string dataStr)
    {
        Init();

        XmlDocument xl = new XmlDocument();
        try
        {
            xl.LoadXml(dataStr);
            int n = xl.GetElementsByTagName("knot").Count;
            // Group 0 is opened before the loop for timeline 1; if the first knot has another
            // timeline, group 0 stays empty and a new group opens.
            int timeLineIdChecker = 1;
            id.Add(new List<int>());
            title.Add(new List<string>());
            endingType.Add(new List<int>());
            officialSlot.Add(new List<MapDataOfficialSlot>());
            for (int i = 1; i <= n; i++)
            {
                knotList.Add(new MapDataStoryKnotUnit(xl.GetElementsByTagName("knot")[i - 1].OuterXml));
                if (knotList[i - 1].errorId > 0)
                {
                    errorId = 11;//error 11 mean slot data malform
                    Debug.Log("wrong official slot at #" + i);
                    // The malformed knot stays in knotList but joins no group, and later knots are
                    // not read.
                    break;
                }
                knotList[i - 1].id = i;

                // Grouping follows consecutive runs, not values: timelines 1,1,2,2,1 give id =
                // [[1,2],[3,4],[5]].
                if (knotList[i - 1].timeLineId != timeLineIdChecker)
                {

                    id.Add(new List<int>());
                    title.Add(new List<string>());
                    endingType.Add(new List<int>());
                    officialSlot.Add(new List<MapDataOfficialSlot>());
                    timeLineIdChecker = knotList[i - 1].timeLineId;
                }
                id[id.Count -1].Add(i);
                title[title.Count - 1].Add(knotList[i - 1].knotTitle);
                endingType[endingType.Count - 1].Add(knotList[i - 1].endingType);
                // Stores the knot's own slot object rather than a copy.
                officialSlot[officialSlot.Count - 1].Add(knotList[i - 1].officialSlot);
            }
        }
        catch
        {
            Debug.Log("error at official slot xml;");
            errorId = 1;
        }
    }
}
