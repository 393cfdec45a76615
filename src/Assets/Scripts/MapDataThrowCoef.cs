/*
 * Pairs one float throw power coefficient with the item ids it covers, parsed from '#' and '~'
 * range text. MapDataItemLib.GetThrowPowerCoefById returns the coefficient of the first group
 * holding an id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[Serializable]    
public class MapDataThrowCoef
{

    public float throwCoef;
    public List<int> idList = new List<int>();
    private void Init()
    {
        idList.Clear();
    }
    public MapDataThrowCoef()
    {
        Init();
    }
    public MapDataThrowCoef(float newThrowCoef,string dataStr)
    {
        Init();
        throwCoef = newThrowCoef;
        idList = MyStrFunc.GetSplitIntListByRangeFormat(dataStr, '#', '~');
    }
}
