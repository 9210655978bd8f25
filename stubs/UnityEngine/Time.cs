// Stands in for Unity's UnityEngine.Time, read from EngineLoop's virtual clock.
namespace UnityEngine
{
    public class Time
    {
        /// <summary>Virtual seconds since EngineLoop.Reset.</summary>
        public static float time { get { return (float)EngineLoop.Now; } }

        /// <summary>Seconds the last frame covered (longer when the clock jumped).</summary>
        public static float deltaTime { get { return (float)EngineLoop.LastDelta; } }
    }
}
