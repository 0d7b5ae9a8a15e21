/// <summary>
/// The driver's controls as the exam scripts read them.
/// </summary>
public class GameControlle
{
    /// <summary>
    /// The turn-signal lever: "Left", "Right", anything else is off.
    /// </summary>
    public static string IndiactorStatus = "Off";
}
