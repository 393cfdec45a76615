/*
 * Builds a 4x4 grid of item icons for one DataBag and keeps each icon in step with it.
 * InitDataBoard must run first: it stores the bag and creates the 16 cells. After that, Update
 * polls the bag's boardHasChanged flags, clears each set flag and refreshes only that cell, while
 * UpdateItemCell clears and refreshes every cell. Update also counts each cell's new-item timer
 * down by frame time.
 */
using System.Collections.Generic;
using UnityEngine;

//物品栏面板（背包或商店）：4x4共16格，每格一个ItemIconUnit显示DataBag中该位置的物品
public class COItemBoard : MonoBehaviour
{
    [SerializeField]
    GameObject itemIconPrefab;
    DataBag parentBag;
    public List<ItemIconUnit> itemIconUnitList = new List<ItemIconUnit>();
    public Vector3[] cellCenterPosition = new Vector3[16];   //各格中心，相对面板
    /// <summary>
    /// Update only subtracts while the value is positive, so a timer stops at or a little below
    /// zero.
    /// </summary>
    public float[] newGenerateCD = new float[16];            //新物品保护倒计时，>0时格子受保护
    public int[] cellProtectType = new int[16];              //保护类型，1=只提示

    public void InitDataBoard(DataBag bag)
    {
        parentBag = bag;
        for (int i = 1; i <= 16; i++)
        {
            // Worked example: cell i=6 has column 5%4=1, giving x=-60, and row CeilToInt(1.5)=2,
            // giving y=60. Rows sit at y=180, 60, -60 and -180, and columns at x=-180, -60, 60 and
            // 180.
            cellCenterPosition[i - 1] = new Vector3(-180 + (i - 1) % 4 * 120, 300 - Mathf.CeilToInt(i / 4f) * 120, 0);
            GameObject cell = Instantiate(itemIconPrefab, transform);
            cell.transform.localPosition = cellCenterPosition[i - 1];
            ItemIconUnit unit = cell.GetComponent<ItemIconUnit>();
            unit.parentBag = bag;
            unit.InitPositionId(i);
            itemIconUnitList.Add(unit);
        }
    }

    //强制刷新全部格子
    public void UpdateItemCell()
    {
        for (int i = 1; i <= itemIconUnitList.Count; i++)
        {
            parentBag.boardHasChanged[i - 1] = false;
            itemIconUnitList[i - 1].ForceUpdateItemId();
        }
    }

    void Update()
    {
        for (int i = 1; i <= itemIconUnitList.Count; i++)
        {
            if (parentBag.boardHasChanged[i - 1])
            {
                parentBag.boardHasChanged[i - 1] = false;
                itemIconUnitList[i - 1].UpdateItemId();
            }
            if (newGenerateCD[i - 1] > 0)
            {
                newGenerateCD[i - 1] -= Time.deltaTime;
            }
        }
    }
}
