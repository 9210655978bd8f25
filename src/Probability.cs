/// <summary>
/// Chance rolls.
/// </summary>
public static class Probability
{
    /// <summary>
    /// Rolls 0-99 with UnityEngine.Random: true when the roll is under percent, as
    /// BattleEvent.isHitPercent does (0 or less never, 100 or more always).
    /// </summary>
    public static bool DetectFromPercent(int percent)
    {
        return Lib.IsPercent100(percent);
    }
}
