// Stands in for Unity's UnityEngine.Time, read from EngineLoop's virtual clock.
namespace UnityEngine
{
    public class Time
    {
        /// <summary>Virtual seconds since EngineLoop.Reset.</summary>
        public static float time { get { return (float)EngineLoop.Now; } }
    }
}
