/*
 * In the playing_infopanel scene, when the left mouse button is released, tests the mouse position
 * against this object's PolygonCollider2D and, on a hit, queues systemOrderId cast to
 * SystemFunctionType.
 */
using UnityEngine;

public class MyPolygonBtn : MonoBehaviour {
    public int systemOrderId;
    PolygonCollider2D PC2D;
    void Start()
    {
        PC2D = GetComponent<PolygonCollider2D>();
    }
    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
            if (Input.GetMouseButtonUp(0)) {
                Vector2 tempP = (Vector2)Input.mousePosition;
                if (GetComponent<PolygonCollider2D>().OverlapPoint(tempP)) {
                    Debug.Log("click on");
                    GameSlot.AddSystemOrderFunction((SystemFunctionType)systemOrderId);
                }
                else {
                    Debug.Log("click off");
                }
            }
        }
    }
}
