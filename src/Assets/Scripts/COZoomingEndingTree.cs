using UnityEngine;

public class COZoomingEndingTree : MonoBehaviour
{
    public static bool IsEndingListZoomOut;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Outside the ending list, the static flag keeps its last value.
        if (GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            UpdateIsZoomingOut();
        }
    }

    void UpdateIsZoomingOut()
    {
        // Only the x scale is read; exactly 0.9 counts as zoomed out.
        if (transform.localScale.x > 0.9f)
        {
            IsEndingListZoomOut = false;
        }
        else
        {
            IsEndingListZoomOut = true;
        }
    }

}
