// Stand-in for Unity's UnityEngine.SceneManagement: scenes by build index, built by StandIn.BuildScenes; a load
// replaces the scene's root objects (DontDestroyOnLoad ones stay) at the end of the frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly int m_Index;

        internal Scene(int index) { m_Index = index; }

        public int buildIndex { get { return m_Index; } }

        public string name { get { return m_Index >= 0 ? "Scene" + m_Index : null; } }

        public bool isLoaded { get { return m_Index >= 0 && m_Index == StandIn.s_ActiveScene; } }

        public bool IsValid() { return m_Index >= 0; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            if (isLoaded) foreach (GameObject go in Lifecycle.Roots()) if (!go.m_DontDestroy) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return StandIn.BuildScenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(StandIn.s_ActiveScene); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        /// <summary>Queues the load; it happens at the end of the frame, and the operation is done from then on.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= StandIn.BuildScenes.Count)
            {
                Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return StandIn.QueueSceneLoad(sceneBuildIndex);
        }

        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadSceneAsync(sceneBuildIndex, mode); }
    }
}
