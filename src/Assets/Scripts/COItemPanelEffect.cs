/*
 * Plays the item panel effects queued in GameStatus.itemPanelEffectList, at most one per frame,
 * oldest first. Each one is spawned from the prefab chosen by its type, placed, and given its
 * intensity before the animation starts; it is then removed from the queue.
 */
using UnityEngine;

//物品面板特效：每帧取出GameStatus.itemPanelEffectList的第一个并播放
public class COItemPanelEffect : MonoBehaviour
{
    [SerializeField]
    GameObject[] effectPrefab = new GameObject[2];   //按ParticleEffectsType：forge, dissolve

    void Update()
    {
        if (GameStatus.itemPanelEffectList.Count > 0)
        {
            // The type's int value is the array index, so it must be within effectPrefab's length.
            GameObject effectObj = Instantiate(effectPrefab[(int)GameStatus.itemPanelEffectList[0].type], transform);
            effectObj.transform.localPosition = GameStatus.itemPanelEffectList[0].position;
            ItemPanelEffectUnit effectUnit = effectObj.GetComponent<ItemPanelEffectUnit>();
            effectUnit.intensity = GameStatus.itemPanelEffectList[0].intensity;
            effectUnit.StartAnimation();
            GameStatus.itemPanelEffectList.RemoveAt(0);
        }
    }
}
