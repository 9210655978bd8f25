// Stands in for Unity's UnityEngine.Application: only the save folder, which the host or a test sets.
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "GamePersistentData");
    }
}
