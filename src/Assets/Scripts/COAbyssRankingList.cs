/*
 * While the ranking list is shown, from inside the abyss or from outside it, moves a flashing
 * new-record alert onto the player's row and writes the application version.
 */
using UnityEngine;
using UnityEngine.UI;

public class COAbyssRankingList : MonoBehaviour
{
    [SerializeField]
    private GameObject abyss_rankinglist_newRecord_alert;
    private Text abyss_rankinglist_newRecord_alert_text;

    [SerializeField]
    private GameObject versionStr;
    private Text versionStrText;

    void Start()
    {
        abyss_rankinglist_newRecord_alert_text = abyss_rankinglist_newRecord_alert.GetComponent<Text>();
        versionStrText = versionStr.GetComponent<Text>();
    }

    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list || GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_outside)
        {
            if (GameSlot.currentAbyssRankingId > 0)
            {
                abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.one;
                // Rows are 54 units apart starting from y = 366, so id 1 gives y = 312 and id 3
                // gives 204. An id of zero or less hides the alert.
                abyss_rankinglist_newRecord_alert.transform.localPosition = new Vector3(-240, 366 - GameSlot.currentAbyssRankingId * 54);
                // Each channel is a cosine of 8 times the time, offset 8 and 16 radians apart, so
                // the colour cycles about every 0.79 s.
                abyss_rankinglist_newRecord_alert_text.color = new Color(Mathf.Cos(Time.time * 8), Mathf.Cos(Time.time * 8 + 8), Mathf.Cos(Time.time * 8 + 16));
            }
            else
            {
                abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.zero;
            }

            versionStrText.text = "版本:" + Application.version;
        }
    }
}
