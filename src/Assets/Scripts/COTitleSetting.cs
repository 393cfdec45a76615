/*
 * Drives the title's settings screen while the scene state is title_other_function. Each frame it
 * copies the three GameSound volumes into labels and slider knobs. Pressing or dragging the mouse
 * over a bar sets that volume, saves immediately and flags the change for SoundManager. The public
 * vibration toggle flips, saves and relabels the setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class COTitleSetting : MonoBehaviour
{
    [SerializeField]
    private GameObject settingCenter;
    private Vector3 settingCenterPosition;
    [SerializeField]
    private GameObject otherFunctionCenter;
    private Vector3 otherFunctionCenterPosition;
    private Vector3 settingFix;

    [SerializeField]
    private GameObject[] volume_bar = new GameObject[3];
    private Vector3[] volume_bar_position = new Vector3[3];
    [SerializeField]
    private GameObject[] volume_rect = new GameObject[3];
    [SerializeField]
    private GameObject volume_set_forge_value;
    [SerializeField]
    private GameObject volume_set_music_value;
    [SerializeField]
    private GameObject volume_set_other_value;
    private Text volume_set_forge_value_text;
    private Text volume_set_music_value_text;
    private Text volume_set_other_value_text;

    [SerializeField]
    private GameObject isVibrationOn;
    private Text isVibrationOnText;
    // Start is called before the first frame update
    void Start()
    {
        settingCenterPosition = settingCenter.transform.localPosition;
        otherFunctionCenterPosition = otherFunctionCenter.transform.localPosition;
        // Offset added in Start to the two parent positions. Subtracting settingFix from
        // Input.mousePosition turns screen coordinates into the bars' local space; it is computed
        // once, so it depends on the layout at start.
        settingFix = new Vector3(270 + settingCenterPosition.x + otherFunctionCenterPosition.x, 480 + settingCenterPosition.y + otherFunctionCenterPosition.y, 0);
        volume_set_forge_value_text = volume_set_forge_value.GetComponent<Text>();
        volume_set_music_value_text = volume_set_music_value.GetComponent<Text>();
        volume_set_other_value_text = volume_set_other_value.GetComponent<Text>();
        for (int i = 1; i <= 3; i++)
        {
            volume_bar_position[i - 1] = volume_bar[i - 1].transform.localPosition;
        }
        isVibrationOnText = isVibrationOn.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.title_other_function)
        {
            CheckVolumeValueUpdate();
            UpdateSoundSetting();
        }
    }

    private void CheckVolumeValueUpdate()
    {
        volume_set_forge_value_text.text = GameSound.volume_forge.ToString();
        volume_set_music_value_text.text = GameSound.volume_music.ToString();
        volume_set_other_value_text.text = GameSound.volume_other.ToString();
        // Maps volume 0–100 onto knob x from -100 to 100; 50 sits at 0.
        volume_rect[0].transform.localPosition = new Vector3((GameSound.volume_forge * 2 - 100), 0, 0);
        volume_rect[1].transform.localPosition = new Vector3((GameSound.volume_music * 2 - 100), 0, 0);
        volume_rect[2].transform.localPosition = new Vector3((GameSound.volume_other * 2 - 100), 0, 0);
    }

    private void UpdateSoundSetting()
    {
        // Checking both the press frame and the held state lets a single click and a drag update
        // the value.
        if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            // All bars share one column, so x is tested only against bar 0, within ±110. Each bar
            // then claims a ±30 band in y, and the first match wins.
            if (Input.mousePosition.x - settingFix.x > volume_bar_position[0].x - 110 && Input.mousePosition.x - settingFix.x < volume_bar_position[0].x + 110)
            {
                for (int i = 1; i <= 3; i++)
                {
                    if(Input.mousePosition.y - settingFix.y > volume_bar_position[i - 1].y - 30 && Input.mousePosition.y - settingFix.y < volume_bar_position[i - 1].y + 30)
                    {
                        // Local x relative to the bar, shifted by 100 and halved, then clamped to
                        // 0–100. A click 40 right of the bar centre gives (40 + 100)/2 = 70. The
                        // extra 10 units on each side of the hit zone clamp to 0 or 100.
                        int setValue = Mathf.Max(0, Mathf.Min(100, Mathf.RoundToInt((Input.mousePosition.x - settingFix.x - volume_bar_position[0].x + 100) / 2)));
                        if(i==1)
                        {
                            GameSound.volume_forge = setValue;
                        }
                        else if(i==2)
                        {
                            GameSound.volume_music = setValue;
                        }
                        else if(i==3)
                        {
                            GameSound.volume_other = setValue;
                        }
                        CheckVolumeValueUpdate();
                        SoundManager.isSoundSettingChangedFromTitle = true;
                        // Saves on every frame of a drag, not only on release.
                        GameSlot.SaveSetting();
                        return;
                    }
                }
            }
        }
    }

    private void UpdateOtherSettingText()
    {
        isVibrationOnText.text = GameSlot.IsVibrationOn_str;
    }

    /// <summary>
    /// Invoked externally; flips the flag, persists it, then refreshes the label from GameSlot's
    /// string form.
    /// </summary>
    public void ChangeHeroSettingVibration()
    {
        GameSlot.isVibrationOn = !GameSlot.isVibrationOn;
        GameSlot.SaveSetting();
        UpdateOtherSettingText();
    }
}
