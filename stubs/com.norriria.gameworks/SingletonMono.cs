// Replaces com.norriria.gameworks.SingletonMono<T> (the maker's library): Instance is the scene's T, or a new GameObject carrying a T.
using UnityEngine;

namespace com.norriria.gameworks
{
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (!instance) instance = FindInScene();
                if (!instance) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }

        private static T FindInScene()
        {
            foreach (GameObject go in EngineLoop.Objects)
            {
                T found = go.GetComponent<T>();
                if (found != null && go.activeInHierarchy) return found;
            }
            return null;
        }
    }
}
