// Stands in for Unity's own UnityEngine.PlayerPrefs, the old save store the Load methods migrate from; here it is empty, so reads give their defaults.
namespace UnityEngine
{
    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue)
        {
            return defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return defaultValue;
        }
    }
}
