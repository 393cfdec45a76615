/*
 * On Start, replaces the contents of the shared MapDataAbyss.abyssHeroPic list with the
 * inspector-assigned textures, in order, and then marks itself complete. A separate coroutine can
 * fetch test.png from the heros folder under StreamingAssets and put it in the list's first slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LoaderHeros : MonoBehaviour{
    public bool hasComplete;
    public float pct;
    [SerializeField] 
    private List<Texture2D> abyssHeroPic = new List<Texture2D>();

    void Start(){
        int length = abyssHeroPic.Count;
        MapDataAbyss.abyssHeroPic.Clear();
        for (int i = 1; i <= length; i++){
            MapDataAbyss.abyssHeroPic.Add(abyssHeroPic[i - 1]);
        }
        hasComplete = true;
    }

    void Update(){
        
    }

    private void LoadTestFile () {
        StopCoroutine("LoadTestFileCR");
        StartCoroutine("LoadTestFileCR");
    }

    private IEnumerator LoadTestFileCR () {
        string path = "";
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
            path = "file://" + Application.dataPath + "/StreamingAssets/heros/";
        } else if (Application.platform == RuntimePlatform.Android) {
            path = Application.streamingAssetsPath + "/heros/";
        }
        // UnityWebRequestTexture decodes the response body into a Texture2D once the request
        // finishes.
        var request = UnityWebRequestTexture.GetTexture(path + "test.png");
        yield return request.SendWebRequest();

        // A network or HTTP error is logged and shown as a bullet; the list is left as it was.
        if (request.isNetworkError || request.isHttpError) {
            Debug.Log(request.error);
            TextBullet.printErrorInfoBullet(request.error);
        } else {
            // This overwrites entry 0, so the shared list must already hold at least one texture.
            MapDataAbyss.abyssHeroPic[0] = DownloadHandlerTexture.GetContent(request);
            TextBullet.printErrorInfoBullet("加载完成");
        }
    }
}
