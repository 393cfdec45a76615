/*
 * Draws one slot of a DataBag grid: item icon, level number, exp bar and a generation bar. Each
 * slot has a 1-based positionId, and parentBag.GetItemOrderId turns it into a 1-based order id
 * into parentBag.item, where 0 means the slot is empty. The UpdateItemId family picks an add,
 * change or remove scale animation as coroutines. ChangeProgress only raises a flag; Update then
 * restarts the bar animation. The slide-out and slide-in animations move the icon toward
 * bagExitPosition and then clear this slot's entry in GameSlot.itemIconIsMoving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemIconUnit : MonoBehaviour {
    public DataBag parentBag;
    [SerializeField]
    GameObject itemIcon;
    Image itemIconImage;
    [SerializeField]
    GameObject progressBar;
    Image progressBarImage;
    [SerializeField]
    GameObject lvStr;
    [SerializeField]
    GameObject generateProgressBar;
    Text lvStrText;

    /// <summary>
    /// 1-based; also indexes GameSlot.itemIconIsMoving at positionId - 1.
    /// </summary>
    int positionId;

    int itemId;
    int progress;

    int lv;

    Vector3 bagExitPosition;

    bool isIconAnimationStart;
    bool isProgressAnimationStart;
    /// <summary>
    /// Slots are four to a row, so the row is ceil(positionId / 4) and the exit point lies 120
    /// units up per row. Example: slot 5 is in row 2, which gives y 240.
    /// </summary>
    public void InitPositionId(int newPositionId) {
        positionId = newPositionId;

        int tempLineId = Mathf.CeilToInt(positionId / 4f);

        bagExitPosition = new Vector3(0, 120 * tempLineId, 0);
    }
    void Start()
    {
        itemIconImage = itemIcon.GetComponent<Image>();
        progressBarImage = progressBar.GetComponent<Image>();
        lvStrText = lvStr.GetComponent<Text>();

        // Starts at zero scale, so a slot stays hidden until an add animation grows it.
        itemIcon.transform.localScale = new Vector3(0, 0, 1);
    }
    void Update()
    {
        CheckProgressChange();
        UpdateGenerateBar();
    }
    /// <summary>
    /// Only item ids 7 and 8 show GeneratePct; every other case collapses the bar. Outside the two
    /// playing scenes the bar is left as it was.
    /// </summary>
    void UpdateGenerateBar() {
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
            if (itemId > 0) {
                int tempOrderId = parentBag.GetItemOrderId(positionId);
                if (tempOrderId > 0) {
                    if (itemId == 7 || itemId == 8) {
                        generateProgressBar.transform.localScale = new Vector3(parentBag.item[tempOrderId - 1].GeneratePct, 1, 1);
                        return;
                    }
                }
            }
            generateProgressBar.transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Stopping by name before restarting means a newer target replaces a running animation instead
    /// of racing it.
    /// </summary>
    void CheckProgressChange() {
        if (isProgressAnimationStart == true) {
            isProgressAnimationStart = false;
            StopCoroutine("ChangeProgressBarCR");
            StartCoroutine("ChangeProgressBarCR");
        }
    }
    /// <summary>
    /// The target width is progress over the exp needed for lv, or 0 at level 0. Each frame closes
    /// 10 * deltaTime of the gap and stops within 0.01 of the target, without snapping to it.
    /// </summary>
    IEnumerator ChangeProgressBarCR() {
        int tempExpMaxValue = 0;
        float scaleX = 0;
        if (lv > 0) {
            tempExpMaxValue = MapDataLib.mdItemLib.GetExpNeedByLv(lv);
            scaleX = (progress * 1f) / tempExpMaxValue;
        }

        while (Mathf.Abs(scaleX - progressBar.transform.localScale.x) > 0.01f) {
            progressBar.transform.localScale = Vector3.Lerp(progressBar.transform.localScale, new Vector3(scaleX, 1, 1), Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
    }
    /// <summary>
    /// Unlike UpdateItemId, this replays the add animation even when the item is unchanged.
    /// </summary>
    public void ForceUpdateItemId(float timeScale = 1f) {
        int tempOrderId = parentBag.GetItemOrderId(positionId);
        int tempItemId;

        if (tempOrderId == 0) {
            tempItemId = 0;
        }
        else {
            tempItemId = parentBag.item[tempOrderId - 1].id;
        }

        if (tempItemId == 0) {
            itemId = 0;
            itemIcon.transform.localScale = new Vector3(0, 0, 1);
            ChangeValue(0, 0);
            return;
        }

        itemId = tempItemId;

        StopCoroutine("addItem");
        StartCoroutine("addItem", timeScale);
    }
    /// <summary>
    /// Shows the item at once with no animation, then resets the level and progress display to
    /// zero.
    /// </summary>
    public void UnmoveUpdateItemId() {
        int tempOrderId = parentBag.GetItemOrderId(positionId);
        int tempItemId;

        if (tempOrderId == 0) {
            tempItemId = 0;
        }
        else {
            tempItemId = parentBag.item[tempOrderId - 1].id;
        }

        if (tempItemId == 0) {
            itemId = 0;
            itemIcon.transform.localScale = Vector3.zero;
            return;
        }
        itemId = tempItemId;
        itemIcon.transform.localScale = Vector3.one;
        itemIconImage.sprite = null;
        itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        ChangeValue(0, 0);
    }
    /// <summary>
    /// The cases are: the slot became empty (remove), it was empty (add), it holds a different item
    /// (change), or it holds the same item (only refresh the numbers). itemId is set before each
    /// coroutine starts because the coroutines read it for the sprite.
    /// </summary>
    public void UpdateItemId(float timeScale = 0.5f) {
        int tempOrderId = parentBag.GetItemOrderId(positionId);
        int tempItemId;

        if (tempOrderId == 0) {
            tempItemId = 0;
        }
        else {
            tempItemId = parentBag.item[tempOrderId - 1].id;
        }

        if (tempItemId == 0) {
            itemId = 0;
            StopCoroutine("changeItem");
            StopCoroutine("addItem");
            StopCoroutine("removeItem");
            StartCoroutine("removeItem", timeScale);

            return;
        }

        if (itemId == 0) {
            itemId = tempItemId;

            StopCoroutine("addItem");
            StartCoroutine("addItem", timeScale);
            return;
        }
        else {
            if (itemId != tempItemId) {
                itemId = tempItemId;
                StopCoroutine("changeItem");
                StartCoroutine("changeItem", timeScale);
                return;
            }
        }

        ChangeValue();
    }
    /// <summary>
    /// Shrinks over 0.5 * timeScale seconds, swaps the sprite, then grows back over the same time.
    /// t * 2 / timeScale reaches 1 at t = 0.5 * timeScale, so timeScale 0.5 gives two
    /// quarter-second halves. A failed sprite creation is logged and the grow continues.
    /// </summary>
    IEnumerator changeItem(float timeScale = 1f) {
        float t = 0.5f * timeScale;
        while (t >= 0) {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
            t -= Time.deltaTime;
        }
        itemIcon.transform.localScale = new Vector3(0, 0, 1);
        itemIconImage.sprite = null;
        try {
            itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        }
        catch {
            Debug.Log("itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));");
        }
        t = 0;
        while (t <= 0.5 * timeScale) {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
            t += Time.deltaTime;
        }
        itemIcon.transform.localScale = new Vector3(1, 1, 1);
        ChangeValue();
    }
    IEnumerator addItem(float timeScale = 1f) {
        itemIcon.transform.localScale = new Vector3(0, 0, 1);
        itemIconImage.sprite = null;
        itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        for (float t = 0; t <= 0.5 * timeScale; t += Time.deltaTime) {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(1, 1, 1);
        ChangeValue();
    }
    IEnumerator removeItem(float timeScale = 1f) {
        for (float t = 0.5f * timeScale; t >= 0; t -= Time.deltaTime) {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(0, 0, 1);
        ChangeValue(0, 0);
    }
    /// <summary>
    /// Refreshes from this slot's own bag entry, and an empty slot leaves the display as it is.
    /// </summary>
    public void ChangeValue() {
        int tempOrderId = parentBag.GetItemOrderId(positionId);
        if (tempOrderId == 0) {
            return;
        }
        int tempLv = parentBag.item[tempOrderId - 1].lv;
        int tempExp = parentBag.item[tempOrderId - 1].exp;
        ChangeValue(tempLv, tempExp);
    }
    /// <summary>
    /// Reads the entry at pId but still writes it into this unit's display.
    /// </summary>
    public void ChangeValue(int pId) {
        int tempOrderId = parentBag.GetItemOrderId(pId);
        if (tempOrderId == 0) {
            return;
        }
        int tempLv = parentBag.item[tempOrderId - 1].lv;
        int tempExp = parentBag.item[tempOrderId - 1].exp;
        ChangeValue(tempLv, tempExp);
    }
    public void ChangeValue(int newLv, int newProgress) {
        ChangeLevel(newLv);
        ChangeProgress(newProgress);
    }
    /// <summary>
    /// Level 0 clears the text; otherwise the number takes the item's numColor from the item table.
    /// </summary>
    public void ChangeLevel(int newLv) {
        lv = newLv;

        if (lv == 0) {
            lvStrText.text = "";
            return;
        }

        int tempItemId = 0;
        int tempOrderId = parentBag.GetItemOrderId(positionId);
        if (tempOrderId > 0) {
            tempItemId = parentBag.item[tempOrderId - 1].id;

            lvStrText.color = MapDataLib.mdItemLib.item[tempItemId - 1].numColor;
        }

        lvStrText.text = lv.ToString();
    }
    /// <summary>
    /// Sets the bar color from the item table, and the flag makes the next Update animate toward
    /// the new progress.
    /// </summary>
    public void ChangeProgress(int newProgress) {
        progress = newProgress;

        int tempItemId = 0;
        int tempOrderId = parentBag.GetItemOrderId(positionId);
        if (tempOrderId > 0) {
            tempItemId = parentBag.item[tempOrderId - 1].id;

            progressBarImage.color = MapDataLib.mdItemLib.item[tempItemId - 1].barColor;
        }
        isProgressAnimationStart = true;
    }

    public void StartSystemItemOutAnimation() {
        StartCoroutine("StartSystemItemOutAnimationCR");
    }
    /// <summary>
    /// Eases toward the exit point for about one second, then snaps back to the slot center and
    /// clears the moving flag.
    /// </summary>
    IEnumerator StartSystemItemOutAnimationCR() {
        for (float t = 0; t <= 1; t += Time.deltaTime) {
            itemIcon.transform.localPosition = Vector3.Lerp(itemIcon.transform.localPosition, bagExitPosition, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        itemIcon.transform.localPosition = Vector3.zero;

        GameSlot.itemIconIsMoving[positionId - 1] = false;
    }
    public void StartSystemItemInAnimation() {
        StartCoroutine("StartSystemItemInAnimationCR");
    }
    /// <summary>
    /// Starts at the exit point and eases back to the slot center, then clears the same flag.
    /// </summary>
    IEnumerator StartSystemItemInAnimationCR() {
        itemIcon.transform.localPosition = bagExitPosition;
        for (float t = 0; t <= 1; t += Time.deltaTime) {
            itemIcon.transform.localPosition = Vector3.Lerp(itemIcon.transform.localPosition, Vector3.zero, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        itemIcon.transform.localPosition = Vector3.zero;

        GameSlot.itemIconIsMoving[positionId - 1] = false;
    }
}
