/*
 * Loads a list of id-and-description attribute entries from XML and looks descriptions up by
 * numeric id or by AttributeType. Each e element supplies one id and one desc. Any parse failure
 * sets errorId to 1 and keeps the entries read before it.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class MapDataAttribute
{
    public int id;
    public string desc;


    public MapDataAttribute()
    {
        id = 0;
        desc = "";
    }

    public MapDataAttribute(int newId, string newDesc)
    {
        id = newId;
        desc = newDesc;
    }

    /// <summary>
    /// Formats the entry as "id:desc" for debug output.
    /// </summary>
    public string OutputStr
    {
        get {
            string outputStr = "";

            outputStr += id + ":" + desc;

            return outputStr;
        }
    }
}

public class MapDataAttriLib
{
    public int errorId = 0;

    public List<MapDataAttribute> attriList = new List<MapDataAttribute>();


    void Init()
    {
        attriList.Clear();
    }


    public MapDataAttriLib()
    {
        Init();
    }

    public MapDataAttriLib(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }

    void LoadFromStr(string dataStr)
    {
        XmlDocument xml = new XmlDocument();
        XmlDocument childXml = new XmlDocument();

        try
        {
            xml.LoadXml(dataStr);
            // Each e element is reloaded on its own into childXml, so the id and desc lookups read
            // only that element's children.
            int num = xml.GetElementsByTagName("e").Count;
            for (int i = 1; i <= num; ++i)
            {
                childXml.LoadXml(xml.GetElementsByTagName("e")[i-1].OuterXml);
                attriList.Add(new MapDataAttribute(int.Parse(childXml.GetElementsByTagName("id")[0].InnerText), childXml.GetElementsByTagName("desc")[0].InnerText));
            }
        }
        catch
        {
            errorId = 1;
        }

    }

    public void Output()
    {
        string outputStr = "attriLib\n";
        for (int i = 1; i <= attriList.Count; ++i)
        {
            outputStr += attriList[i-1].OutputStr + "\n";
        }
        Debug.Log(outputStr);
    }

    /// <summary>
    /// Returns the first matching description, or "" when no entry has the id.
    /// </summary>
    public string GetDescByAttriId(int id)
    {
        for (int i = 1; i <= attriList.Count; ++i)
        {
            if (attriList[i-1].id == id)
            {
                return attriList[i - 1].desc;
            }
        }
        return "";
    }

    /// <summary>
    /// Same search as the int overload, comparing against the enum's integer value.
    /// </summary>
    public string GetDescByAttriId(AttributeType type)
    {
        for (int i = 1; i <= attriList.Count; ++i)
        {
            if (attriList[i - 1].id == ((int)type))
            {
                return attriList[i - 1].desc;
            }
        }
        return "";
    }
}
