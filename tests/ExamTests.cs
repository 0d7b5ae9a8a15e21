/*
 * Plays drives through the example's Drive host against each exam script and checks the texts,
 * score, time scale and panel positions that the script leaves. Play loads a fresh scene whose car
 * carries one script, so Scripts[0] is that script. The Drive constructor calls Engine.Clear and
 * resets the score, the signal lever and the replay flag, so each Play starts from the same static
 * state. A test that plays several drives must read each result before the next Play replaces the
 * scene.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The score, the signal lever, the time scale and the engine's objects are static, so the tests
// run one at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads a scene and plays a drive through the example's own host code, then reads what
/// the scripts set.
/// </summary>
public class ExamTests
{
    /// <summary>
    /// Read once from the test output directory. Later tests edit it with string Replace, which
    /// changes nothing when the text is absent, so they rely on the file holding those exact
    /// commands.
    /// </summary>
    static readonly string ReverseParking = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "reverse-parking.txt"));
    static readonly Vector3 OnScreen = new Vector3(0, 0, 0);
    /// <summary>
    /// Matches the (0, 900, 0) that Drive.Part gives every RectTransform, so a panel still here has
    /// not been moved by its script.
    /// </summary>
    static readonly Vector3 OffScreen = new Vector3(0, 900, 0);

    static T Play<T>(string drive) where T : MonoBehaviour
    {
        // Drive resolves the simple type name with Assembly.GetType in the assembly of Score. A
        // script type declared inside a namespace would not be found and would fail as an unknown
        // script.
        return (T)Drive.Run(drive, typeof(T).Name).Scripts[0];
    }

    /// <summary>
    /// The stop-and-start drive: the distance triggers and the handbrake lines are the caller's.
    /// </summary>
    static string StopAndStart(string distance, string handbrake)
    {
        // Each wait 0.1 is Math.Round(0.1 / 0.02) = 5 frames. The distance lines go between
        // entering StopArea and InPlace_0, and the handbrake lines come after the car stops. An
        // empty handbrake string leaves a blank line, which Run skips.
        return "speed 2\nenter ExamBegin\nsignal Right\nenter StopArea\nwait 0.1\n" + distance + "\nenter InPlace_0\nspeed 0\nwait 0.1\n"
            + handbrake + "\nsignal Left\nwait 0.1\nspeed 2\nwait 0.1\nenter Indiactor\nenter Finish";
    }

    [Fact]
    public void ReverseParkingWithTheSignalsPasses()
    {
        ReverseParkingTest exam = Play<ReverseParkingTest>(ReverseParking);
        Assert.Equal("得分：100分，恭喜合格！", exam.Text.text);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ParkingDrillScoresTheStop()
    {
        // The two drives differ only by entering InPlace before the stop.
        DingDianTingChe early = Play<DingDianTingChe>("speed 2\nenter ExamBegin\nwait 0.1\nenter QianHou\nspeed 0\nwait 0.1");
        Assert.Equal("前后不到位扣10分！", early.Text2.text);
        DingDianTingChe inPlace = Play<DingDianTingChe>("speed 2\nenter ExamBegin\nwait 0.1\nenter QianHou\nenter InPlace\nspeed 0\nwait 0.1");
        Assert.Equal("前后到位不扣分！！", inPlace.Text2.text);
    }

    [Fact]
    public void StopAndStartDoneRightPasses()
    {
        DingDianTingChe2 exam = Play<DingDianTingChe2>(StopAndStart("enter Tirgger50CM\nenter Tirgger30CM", "slider ShouSha 1\npress SetHandBrakePulled"));
        Assert.Equal("得分：100分，恭喜合格！", exam.Text.text);
    }

    [Fact]
    public void CurveDrivingWithoutAHaltPasses()
    {
        QuXianXingShi exam = Play<QuXianXingShi>("speed 5\nenter ExamBegin\nwait 5\nenter Finish");
        Assert.Equal("得分：100分，恭喜合格！", exam.Text.text);
    }

    [Fact]
    public void RightAngleTurnWithTheLeftSignalPassesAndSwitchesTheLights()
    {
        // Drive does not reset this static, so it is cleared first, and the final assertion can
        // show that pressing ChangingLights turned it on.
        RightAngleTurn.Lights = false;
        RightAngleTurn exam = Play<RightAngleTurn>("signal Left\nspeed 3\nenter ExamBegin\nwait 0.1\nenter Indiactor\nenter Finish\npress ChangingLights");
        Assert.Equal("得分：100分，恭喜合格！", exam.Text.text);
        Assert.True(RightAngleTurn.Lights);
    }

    [Fact]
    public void TenSecondsOutOfTheAreaShowsThePanelAndPauses()
    {
        // Drive makes the GameArea trigger because the drive enters that tag. wait 10 is 500
        // frames of one step each while time runs.
        BeyondGameArea script = Play<BeyondGameArea>("enter GameArea\nwait 10");
        Assert.Equal(OnScreen, script.BeyondGameAreaPanel.localPosition);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void BackToTheMenuLetsTimeRunAgain()
    {
        // Drive adds the scripts in argument order, so Scripts[0] is BeyondGameArea. press only
        // checks that some script has a parameterless method of that name; Engine.Send then calls
        // it on every script that has one.
        Drive drive = Drive.Run("enter GameArea\nwait 10\npress backToMainMenu", "BeyondGameArea", "backtomainmenu");
        Assert.Equal(OnScreen, ((BeyondGameArea)drive.Scripts[0]).BeyondGameAreaPanel.localPosition);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AHaltOfThreeSecondsAfterTheStart()
    {
        // wait 2.9 is 145 frames, just under three seconds, and wait 4 is 200 frames.
        QuXianXingShi brief = Play<QuXianXingShi>("speed 5\nenter ExamBegin\nspeed 0\nwait 2.9\nspeed 5\nwait 4");
        Assert.Equal("", brief.Text.text);
        Assert.Equal(1, Time.timeScale);
        QuXianXingShi halted = Play<QuXianXingShi>("speed 5\nenter ExamBegin\nspeed 0\nwait 4");
        Assert.Equal("中途停车,扣100分,成绩不合格", halted.Text.text);
        Assert.Equal(0, Time.timeScale);

        ReverseParkingTest parking = Play<ReverseParkingTest>("speed 3\nenter ExamBegin\nspeed 0\nwait 7\nspeed 3\nwait 0.1\nspeed 0\nwait 2.9");
        Assert.Equal("中途停车，扣5分。\n", parking.TextReason.text);
        Assert.Equal(0.95f, Score.CurrentScore);

        // A stop within a second of moving off counts from its own start, and a car moving
        // diagonally is not stopped.
        string restopped = "speed 5\nenter ExamBegin\nspeed 0\nwait 0.5\nspeed 5\nwait 0.1\nspeed 0\nwait 2.9";
        Assert.Equal("", Play<QuXianXingShi>(restopped).Text.text);
        // speed 3 0 -3 sets the velocity to (3, 0, -3), a magnitude of about 4.24, with no
        // forward-only speed.
        foreach (string drive in new[] { restopped, "speed 3 0 -3\nenter ExamBegin\nwait 4" })
        {
            Assert.Equal("", Play<RightAngleTurn>(drive).Text.text);
            Assert.Equal("", Play<DingDianTingChe>(drive).Text.text);
            Assert.Equal("", Play<ReverseParkingTest>(drive).TextReason.text);
        }
    }

    [Fact]
    public void AMissingSignalCostsTenPoints()
    {
        ReverseParkingTest two = Play<ReverseParkingTest>(ReverseParking.Replace("signal Right", "signal Off"));
        Assert.Equal("得分：80分，恭喜合格！", two.Text.text);
        Assert.Equal("未正确使用转向灯，扣10分。\n未正确使用转向灯，扣10分。\n", two.TextReason.text);
        ReverseParkingTest three = Play<ReverseParkingTest>(ReverseParking.Replace("signal Right", "signal Off").Replace("signal Left", "signal Off"));
        Assert.Equal("成绩：70分,不合格！考试结束。", three.Text.text);
        Assert.Equal(0, Time.timeScale);
        ReverseParkingTest secondEntry = Play<ReverseParkingTest>(ReverseParking.Replace("enter Revers2ndTime", "enter Revers2ndTime\nsignal Off"));
        Assert.Equal("得分：90分，恭喜合格！", secondEntry.Text.text);

        RightAngleTurn turn = Play<RightAngleTurn>("speed 3\nenter ExamBegin\nwait 0.1\nenter Indiactor\nenter Finish");
        Assert.Equal("得分：90分，恭喜合格！", turn.Text.text);
        Assert.Equal("未正确使用转向灯，扣10分。\n", turn.TextReason.text);
    }

    [Fact]
    public void TheTimeLimitsEndTheExam()
    {
        // wait 349.9 is 17495 frames and wait 350.1 is 17505, so the limit lies between them.
        Assert.Equal("", Play<ReverseParkingTest>("speed 3\nenter ExamBegin\nwait 349.9").Text.text);
        Assert.Equal("考试超时，成绩不合格！考试结束。", Play<ReverseParkingTest>("speed 3\nenter ExamBegin\nwait 350.1").Text.text);
        Assert.Equal(0, Time.timeScale);

        // wait 30.5 adds 1525 frames after the handbrake, and wait 29.5 adds 1475.
        string stopped = StopAndStart("enter Tirgger30CM", "slider ShouSha 1\npress SetHandBrakePulled\nwait 30.5");
        Assert.Equal("起步超时，成绩不合格！考试结束。", Play<DingDianTingChe2>(stopped).Text.text);
        Assert.Equal("得分：100分，恭喜合格！", Play<DingDianTingChe2>(stopped.Replace("wait 30.5", "wait 29.5")).Text.text);
    }

    [Fact]
    public void StopAndStartScoresTheStopAndTheHandbrake()
    {
        DingDianTingChe2 wide = Play<DingDianTingChe2>(StopAndStart("enter Tirgger50CM", "slider ShouSha 1\npress SetHandBrakePulled"));
        Assert.Equal("得分：90分，恭喜合格！", wide.Text.text);
        Assert.Equal("车身距离路边缘线超出30cm，扣10分。\n", wide.TextReason.text);
        // Leaving the 50 cm trigger after entering it marks the car as stopped beyond both
        // distance lines.
        DingDianTingChe2 far = Play<DingDianTingChe2>(StopAndStart("enter Tirgger50CM\nexit Tirgger50CM", "slider ShouSha 1\npress SetHandBrakePulled"));
        Assert.Equal("成绩：0分,不合格！考试结束。", far.Text.text);
        Assert.Equal(0, Time.timeScale);

        string loose = "停车后未拉紧手刹，扣10分。\n";
        Assert.Equal(loose, Play<DingDianTingChe2>(StopAndStart("enter Tirgger30CM", "")).TextReason.text);
        Assert.Equal(loose, Play<DingDianTingChe2>(StopAndStart("enter Tirgger30CM", "slider ShouSha 0.9\npress SetHandBrakePulled")).TextReason.text);
        // A diagonal drive that only enters StopArea, to show no deduction is made there.
        Assert.Equal("", Play<DingDianTingChe2>("speed 2 0 -2\nenter StopArea\nwait 0.1").TextReason.text);
    }

    [Fact]
    public void LeavingTheAreaBeforeTenSecondsHidesTheCountdown()
    {
        BeyondGameArea script = Play<BeyondGameArea>("enter GameArea\nwait 5\nexit GameArea\nwait 10");
        Assert.Equal(OffScreen, script.TimerText.transform.localPosition);
        Assert.Equal(OffScreen, script.BeyondGameAreaPanel.localPosition);
        Assert.Equal(1, Time.timeScale);
        // The car is out for 0.6 seconds before it re-enters, so 9.5 more seconds stays short of
        // ten only if the count restarts.
        BeyondGameArea back = Play<BeyondGameArea>("enter GameArea\nwait 0.5\nexit GameArea\nwait 0.1\nenter GameArea\nwait 9.5");
        Assert.Equal(OffScreen, back.BeyondGameAreaPanel.localPosition);
    }
}
