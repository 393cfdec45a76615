/*
 * Pairs one integer arrow fade coefficient with the item ids it covers, parsed from '#' and '~'
 * range text. MapDataItemLib.GetArrowFadeCoefById returns the coefficient of the first group that
 * holds a given id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[Serializable]    
public class MapDataArrowFadeCoef
{

    public int arrowFadeCoef;
    public List<int> idList = new List<int>();
    private void Init()
    {
        idList.Clear();
    }
    public MapDataArrowFadeCoef()
    {
        Init();
    }
    public MapDataArrowFadeCoef(int newFadeCoef, string dataStr)
    {
        Init();
        arrowFadeCoef = newFadeCoef;
        idList = MyStrFunc.GetSplitIntListByRangeFormat(dataStr, '#', '~');
    }
}
