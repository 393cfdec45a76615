/*
 * Sets a 540x960 resolution, windowed on Windows and full screen elsewhere, then loads scene 1
 * asynchronously. The percentage shown grows with elapsed time rather than real load progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class PreLoad : MonoBehaviour
{
    [SerializeField]
    GameObject loadPctStr;
    Text loadPctStrText;
    bool hasStart=false;
    bool resolutionSet=false;
    float fakeProgress = 0;

    AsyncOperation ao;

    // Start is called before the first frame update
    void Start()
    {
        loadPctStrText = loadPctStr.GetComponent<Text>();
        if (SystemInfo.operatingSystemFamily==OperatingSystemFamily.Windows)
        {
            Screen.SetResolution(540, 960, false);
        }
        else
        {
            Screen.SetResolution(540, 960, true);
        }
        loadPctStrText.text = "0%";
    }

    // Update is called once per frame
    void Update()
    {
        //分辨率在设置的那一帧结束时才切换，设备可能调整尺寸，等一帧即可
        if (!hasStart && resolutionSet)
        {
            // hasStart limits this path to a single LoadGame call, made on the second frame after
            // resolutionSet became true.
            LoadGame();
        }
        resolutionSet = true;
    }

    void LoadScreen()
    {
        // Stopping by name first ensures only one instance of the coroutine runs; the resolution
        // is set again and LoadGame runs one frame later.
        StopCoroutine("LoadScreenCR");
        StartCoroutine("LoadScreenCR");

    }
    IEnumerator LoadScreenCR()
    {
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            Screen.SetResolution(540, 960, false);
        }
        else
        {
            Screen.SetResolution(540, 960, true);
        }

        
        yield return null;

        LoadGame();
    }

    public void LoadGame()
    {
        hasStart = true;
        StartCoroutine(LoadGameCR());
    }

    IEnumerator LoadGameCR()
    {
        // Scene build index 1 loads in the background. With activation disabled, Unity holds
        // progress at 0.9 until activation is allowed.
        ao = SceneManager.LoadSceneAsync(1);

        ao.allowSceneActivation = false;

        // The bar is time-based: fakeProgress times 4, capped at 55. For example, 10 seconds shows
        // 40%, and 13.75 seconds or more shows 55%.
        while (ao.progress < 0.899f)
        {
            fakeProgress += Time.deltaTime;
            loadPctStrText.text = Mathf.Min(55, Mathf.RoundToInt(fakeProgress*4f)) + "%";
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("Time.time = "+Time.time);
        // Allowing activation lets the loaded scene replace this one.
        ao.allowSceneActivation = true;
    }
}
