/*
 * Fills the ending list's statistics texts from GameSlot and runs a rising-bubble effect. Start
 * caches the six Text components that UpdateStatistics writes to. Update refreshes the texts only
 * when the static statisticsChanged flag is set and all data has loaded, then clears the flag, so
 * a later change shows only after the flag is set again. CreateALotOfBubble adds bubbles to the
 * bubbles list, and MoveBubble raises them each frame until they pass the top and are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COEndingList : MonoBehaviour
{
    public static bool statisticsChanged;//存档或结局数据变了，需重算统计

    //更多信息面板里的统计数字（标签文字在场景里，这里只填数字）
    [SerializeField] GameObject completePctStr;//完成度
    [SerializeField] GameObject endingGotCountStr;//已得结局数：普通+彩蛋+大结局
    [SerializeField] GameObject normalEndingCountStr;//普通结局 已得/总数
    [SerializeField] GameObject eggEndingCountStr;//彩蛋结局 已得/总数
    [SerializeField] GameObject bigEndingCountStr;//大结局 已得/总数
    [SerializeField] GameObject toBeContinueCountStr;//未完待续 已到达数
    Text completePctStrText;
    Text endingGotCountStrText;
    Text normalEndingCountStrText;
    Text eggEndingCountStrText;
    Text bigEndingCountStrText;
    Text toBeContinueCountStrText;

    [SerializeField] GameObject bubblePrefab;
    List<GameObject> bubbles = new List<GameObject>();

    void Start()
    {
        completePctStrText = completePctStr.GetComponent<Text>();
        endingGotCountStrText = endingGotCountStr.GetComponent<Text>();
        normalEndingCountStrText = normalEndingCountStr.GetComponent<Text>();
        eggEndingCountStrText = eggEndingCountStr.GetComponent<Text>();
        bigEndingCountStrText = bigEndingCountStr.GetComponent<Text>();
        toBeContinueCountStrText = toBeContinueCountStr.GetComponent<Text>();
    }

    void Update()
    {
        // Both conditions must hold: a flag set before loading ends stays set and is handled here
        // once GameSlot's data is ready.
        if (statisticsChanged && GameStatus.hasLoadAll)
        {
            // Cleared before the update, so one change gives one recomputation.
            statisticsChanged = false;
            UpdateStatistics();
        }
        MoveBubble();
    }

    void UpdateStatistics()
    {
        completePctStrText.text = GameSlot.CompletePctStr;
        endingGotCountStrText.text = GameSlot.EndingGotCountStr;
        normalEndingCountStrText.text = GameSlot.NormalEndingGotCount + "/" + GameSlot.TotalNormalEnding;
        eggEndingCountStrText.text = GameSlot.EggEndingGotCount + "/" + GameSlot.TotalEggEnding;
        bigEndingCountStrText.text = GameSlot.BigEndingGotCount + "/" + GameSlot.TotalBigEnding;
        toBeContinueCountStrText.text = GameSlot.ToBeContinueGotCount.ToString();
    }

    //打开结局列表时从底部冒出一群气泡
    public void CreateALotOfBubble()
    {
        // Twenty bubbles start at local x -270..269 and y -1200..-501, below the list;
        // Random.Range with int arguments excludes the upper bound.
        for (int i = 1; i <= 20; i++)
        {
            bubbles.Add(Instantiate(bubblePrefab, transform));
            bubbles[bubbles.Count - 1].transform.localPosition = new Vector3(Random.Range(-270, 270), Random.Range(-1200, -500), 0);
        }
    }

    //气泡往上飘，飘出屏幕后删除
    void MoveBubble()
    {
        // Walks from the end so that RemoveAt does not shift bubbles still to be visited. At 800
        // units a second, a bubble starting at y -1200 passes y 600 after 1800 / 800 = 2.25 s.
        for (int i = bubbles.Count; i >= 1; --i)
        {
            bubbles[i - 1].transform.localPosition += new Vector3(0, 800 * Time.deltaTime, 0);
            if (bubbles[i - 1].transform.localPosition.y > 600)
            {
                Destroy(bubbles[i - 1]);
                bubbles.RemoveAt(i - 1);
            }
        }
    }
}
