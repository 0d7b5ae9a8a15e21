/// <summary>
/// The exam score as a fraction of 100 points: 1 when the exam starts, and each deduction is taken
/// off it. Under 0.79, i.e. 80 points, the exam fails.
/// </summary>
public class Score
{
    public static float CurrentScore = 1;

    /// <summary>
    /// Takes the given fraction off the score: 0.1 for 10 points, 0.05 for 5, 1 for 100.
    /// </summary>
    public static void SetScore(float deduction)
    {
        CurrentScore -= deduction;
    }
}
