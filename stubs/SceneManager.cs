// Stand-in for the Unity engine (UnityEngine.SceneManagement), written for this project so that the
// game's scripts build and run without Unity. It is not Unity's code: only the members the game calls.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static AsyncOperation loading;
        static int loadingIndex;

        // The scene "loads" over three frames up to progress 0.9 and waits there until
        // allowSceneActivation; the next frame the scene is switched (StandIn.Player.LoadScene).
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            loading = new AsyncOperation();
            loadingIndex = sceneBuildIndex;
            return loading;
        }

        internal static void Tick()
        {
            if (loading == null) return;
            if (loading.progress < 0.9f) { loading.progress = Mathf.Min(0.9f, loading.progress + 0.3f); return; }
            if (!loading.allowSceneActivation) return;
            AsyncOperation done = loading;
            loading = null;
            StandIn.Player.LoadScene(loadingIndex);
            done.progress = 1f;
            done.isDone = true;
        }
    }
}
