// Stands in for Unity's asset types ScriptableObject, Sprite and AudioClip (no art or sound ships: sprites and clips are names only).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type);
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }
}
