// Stand-in for the EZ Replay Manager asset, which is not rebuilt: it keeps the flag that the exam
// scripts set to show the replay controls, and replays nothing.

/// <summary>
/// The replay manager of the scene.
/// </summary>
public class EZReplayManager
{
    public static EZReplayManager get { get; } = new EZReplayManager();

    public bool useReplayGUI;
}
