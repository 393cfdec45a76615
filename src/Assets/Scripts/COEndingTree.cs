/*
 * Builds one button per story knot from MapDataLib.storyKnots and shows each according to
 * GameSlot.storyCompleteState. Update acts only when the static KnotChanged flag is set and all
 * data has loaded. The first time, it creates the knots and records their positions in
 * MapDataCord.knotsCord; every time, it rescales and recolours them. UpdateKnots finds each button
 * through its knot id minus 1, which matches the t-then-k order in which CreateKnots fills the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COEndingTree : MonoBehaviour
{
    public static bool KnotChanged = true;//节点的到达/完成状态变了；开始时为true，数据读完后建树

    [SerializeField] GameObject knotPrefab;//节点按钮，带Button、Text和COEndingKnotUnit
    List<GameObject> knots = new List<GameObject>();//下标为节点总序号id-1

    void Update()
    {
        if (KnotChanged && GameStatus.hasLoadAll)
        {
            KnotChanged = false;
            // The knots are built only once, while the list is empty; later flag changes only
            // update the existing buttons.
            if (knots.Count == 0)
            {
                CreateKnots();
            }
            UpdateKnots();
        }
    }

    //每个节点一个按钮，名为"t#k"；一条时间线一行、一个节点一格，节点(1,1)在树打开时的初始视野处
    //位置按节点总序号id[t-1][k-1]（1开始，依次递增）存入MapDataCord.knotsCord，供FromPlayingToEndingList定位
    void CreateKnots()
    {
        MapDataCord.knotsCord.Clear();
        for (int t = 1; t <= MapDataLib.storyKnots.id.Count; t++)
        {
            for (int k = 1; k <= MapDataLib.storyKnots.id[t - 1].Count; k++)
            {
                GameObject knot = Instantiate(knotPrefab, transform);
                knot.name = t + "#" + k;
                // Example: for t=2, k=3, x = -72 + 2*150 = 228 and y = 1900 - 300 = 1600, so later
                // timelines lie further down.
                knot.transform.localPosition = new Vector3(-72 + (k - 1) * 150, 1900 - (t - 1) * 300, 0);
                knot.GetComponent<COEndingKnotUnit>().InitData();
                knot.GetComponent<Text>().text = MapDataLib.storyKnots.title[t - 1][k - 1];
                MapDataCord.knotsCord.Add(knot.transform.localPosition);
                knots.Add(knot);
            }
        }
    }

    //到达过的节点显示（未到达的隐藏，点不到）；已完成的文字不透明，只到达未完成的半透明
    void UpdateKnots()
    {
        for (int t = 1; t <= MapDataLib.storyKnots.id.Count; t++)
        {
            for (int k = 1; k <= MapDataLib.storyKnots.id[t - 1].Count; k++)
            {
                // This relies on the ids running 1..N in the same t-then-k order in which knots
                // was filled; an id outside that range throws.
                GameObject knot = knots[MapDataLib.storyKnots.id[t - 1][k - 1] - 1];
                if (GameSlot.storyCompleteState.GetReachValue(t, k) > 0)
                {
                    knot.transform.localScale = Vector3.one;
                }
                else
                {
                    knot.transform.localScale = Vector3.zero;
                }
                if (GameSlot.storyCompleteState.GetCompleteValue(t, k) > 0)
                {
                    knot.GetComponent<Text>().color = new Color(1, 1, 1, 1);
                }
                else
                {
                    knot.GetComponent<Text>().color = new Color(1, 1, 1, 0.5f);
                }
            }
        }
    }
}
