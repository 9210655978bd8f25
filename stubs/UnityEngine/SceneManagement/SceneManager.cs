// Stands in for Unity's UnityEngine.SceneManagement.SceneManager: a scene change is handed to the host through sceneLoadRequested.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Not Unity API: the host listens here and loads (or reports) the scene named.</summary>
        public static event Action<string> sceneLoadRequested;

        public static void LoadScene(string sceneName)
        {
            Debug.Log("LoadScene " + sceneName);
            sceneLoadRequested?.Invoke(sceneName);
        }
    }
}
