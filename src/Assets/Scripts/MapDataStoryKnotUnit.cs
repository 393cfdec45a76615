/*
 * Parses one "knot" XML element: the knotVec "timeline#knot" pair, the title, the ending type and
 * an official slot in its comma string form. errorId becomes 11 when only the slot string fails,
 * and 1 when the XML or a required element fails. id stays 0 here and is numbered by the caller.
 */
using System.Xml;
using UnityEngine;

public class MapDataStoryKnotUnit
{
    /*example
     * <knot>
  <knotVec>1#5</knotVec>
  <knotTitle>arial</knotTitle>
  <endingType>1</endingType>
  <officialSlot>44,0,29#44,25#39,30#27,27#39,28#44</officialSlot>
</knot>
     */
    public int id;//only one id in all group, start from 1
    public Vector2Int knotVector2Int;
    public int timeLineId;//start from 1
    public int knotId;//start from 1
    public string knotTitle;
    public int endingType;//0=no ending, 1=trigger true ending
    public MapDataOfficialSlot officialSlot;
    public int errorId;//0=no error

    private void Init()
    {
        id = 0;
        knotVector2Int = Vector2Int.zero;
        timeLineId = 0;
        knotId = 0;
        knotTitle = "";
        endingType = 0;
        officialSlot = new MapDataOfficialSlot();
        errorId = 0;
    }

    public MapDataStoryKnotUnit()
    {
        Init();
    }
    public MapDataStoryKnotUnit(string dataStr)
    {
        Init();

        XmlDocument xl = new XmlDocument();

        try
        {
            xl.LoadXml(dataStr);
            string[] str = xl.GetElementsByTagName("knotVec")[0].InnerText.Split('#');
            // Example: knotVec "1#5" gives timeLineId 1, knotId 5 and knotVector2Int (1,5).
            timeLineId = int.Parse(str[0]);
            knotId = int.Parse(str[1]);
            knotVector2Int = new Vector2Int(timeLineId, knotId);
            knotTitle = xl.GetElementsByTagName("knotTitle")[0].InnerText;
            endingType = int.Parse(xl.GetElementsByTagName("endingType")[0].InnerText);

            officialSlot = new MapDataOfficialSlot(xl.GetElementsByTagName("officialSlot")[0].InnerText,false);

            // The slot constructor catches its own errors, so a bad slot string is detected here
            // through its errorId rather than an exception.
            if (officialSlot.errorId > 0)
            {
                errorId = 11;//error 11 mean slot data malform
                Debug.Log("wrong official slot at #" + xl.GetElementsByTagName("knotVec")[0].InnerText);
            }


        }
        catch
        {
            errorId = 1;
            Debug.Log("wrong official slot xml format wrong");
        }
    }

}
