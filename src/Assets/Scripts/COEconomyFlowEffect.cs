/*
 * Spawns queued economy flow effects from GameStatus.economyFlowEffectList, oldest first and at
 * most one per frame. Each entry gives a prefab instance under this object its start position,
 * tint and two target positions, and then its animation starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class COEconomyFlowEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject eFlowPrefab;

    void Start()
    {
        
    }

    void Update()
    {
        CheckNewFlow();
    }

    private void CheckNewFlow()
    {
        if(GameStatus.economyFlowEffectList.Count > 0)
        {
            GameObject eFlowObj = Instantiate(eFlowPrefab, transform);
            eFlowObj.transform.localPosition = GameStatus.economyFlowEffectList[0].startPosition;
            eFlowObj.GetComponent<Image>().color = GameStatus.economyFlowEffectList[0].color;
            EconomyFlowUnit eFlowUnit = eFlowObj.GetComponent<EconomyFlowUnit>();
            eFlowUnit.targetPosition1 = GameStatus.economyFlowEffectList[0].targetPosition1;
            eFlowUnit.targetPosition2 = GameStatus.economyFlowEffectList[0].targetPosition2;

            eFlowUnit.StartAnimation();

            // The head entry is removed only after it is spawned, so a queue of N entries plays
            // out over N frames.
            GameStatus.economyFlowEffectList.RemoveAt(0);
        }
    }
}
