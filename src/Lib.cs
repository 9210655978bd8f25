using UnityEngine;

/// <summary>
/// Small helpers shared by the game scripts.
/// </summary>
public static class Lib
{
    /// <summary>
    /// Rolls 0-99: true when the roll is under percent (0 never, 100 always).
    /// </summary>
    public static bool IsPercent100(int percent)
    {
        return Random.Range(0, 100) < percent;
    }

    // Flags are saved as ints: true = 1, false = 0
    public static int GetIntValueByBool(bool value)
    {
        return value ? 1 : 0;
    }

    public static bool IsFlagByInt(int value)
    {
        return value != 0;
    }

    /// <summary>
    /// Wraps the text in a rich-text colour tag: "&lt;color=#rrggbb&gt;text&lt;/color&gt;".
    /// </summary>
    public static string GetStringWithColorTag(string text, Color color)
    {
        return string.Format("<color={0}>{1}</color>", GetColorString(color), text);
    }

    /// <summary>
    /// The colour as a rich-text value, "#rrggbb" (alpha left out).
    /// </summary>
    public static string GetColorString(Color color)
    {
        return string.Format("#{0:x2}{1:x2}{2:x2}", ToByte(color.r), ToByte(color.g), ToByte(color.b));
    }

    static int ToByte(float value)
    {
        return (int)System.Math.Round(System.Math.Clamp(value, 0f, 1f) * 255f);
    }
}
