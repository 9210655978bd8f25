/// <summary>
/// Chance rolls.
/// </summary>
public static class Probability
{
    public static bool DetectFromPercent(int percent)
    {
        return Lib.IsPercent100(percent);
    }
}
