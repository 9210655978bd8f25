// Replaces com.norriria.gameworks.SingletonMono<T> (the maker's library): Instance is a new GameObject carrying a T.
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
                if (!instance) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}
