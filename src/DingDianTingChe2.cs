/*
 * Scores a roadside stop-and-start exercise. Trigger colliders record how far the car ended from
 * the side line (distanceToRL) and from the front control line (distanceToFL). On the first full
 * stop after entering StopArea, FixedUpdate passes deductions to Score.SetScore, appends reasons
 * to TextReason and starts a thirty-second restart countdown; pulling away then checks the flag
 * set by SetHandBrakePulled. Update copies Score.CurrentScore each frame, and LateUpdate ends the
 * exam once when it drops below 0.79, while reaching Finish ends it with the pass message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DingDianTingChe2 : MonoBehaviour
{
	int step;
	public AudioSource AudioXiaYiKeMu;
	public AudioSource AudioKeMu;
	public AudioSource Kaishikaoshi;
	public AudioSource TingCheDaoWei;
    public AudioSource GongXiHeGe;
    public AudioSource KaoShiChaoShi;
	public AudioSource AudioFailure;

    public GameObject ExamBegin;
	public GameObject Tirgger30CM;
	public GameObject Tirgger50CM;
	public GameObject InPlaceMarker0;
	public GameObject InPlace_1_1;
	public GameObject InPlace_1_2;
	public GameObject InPlaceMarker2;

	public Slider ShouSha;

	float speed;
	float time;
	public Text Text;

	public Text TextReason;
	public Text timeForDDTCText;

	public RectTransform Panel;

	public Camera Camera;
	public RawImage ScreenShot;

	bool isFinish;
	float currentScore;
	/// <summary>
	/// Distance codes: entering the 50 cm trigger gives 1, entering the 30 cm trigger gives 0,
	/// leaving the 30 cm trigger gives 1 and leaving the 50 cm trigger gives 2. A car that drives
	/// into both and back out therefore ends at 2 again.
	/// </summary>
	int distanceToRL;
	int distanceToFL;
	/// <summary>
	/// Cleared once the smaller deduction for each line has been applied, so that deduction is
	/// passed at most once.
	/// </summary>
	bool RL;
	bool FL;
	bool handBrakePulled ; //是否拉紧手刹
	bool IndiactorsOperating; //判断是否正确使用信号灯

	// Use this for initialization
	void Start ()
	{
		step = 0;
		AudioXiaYiKeMu.Play ();
		StartCoroutine (PlayAudioKeMu());
		isFinish = false;
        distanceToRL = 2;
        distanceToFL = 2;
		RL = true;
		FL = true;
		handBrakePulled = false;
		IndiactorsOperating = false;
	}

	IEnumerator PlayAudioKeMu ()
	{
		yield return new WaitForSeconds (1f);
		AudioKeMu.Play ();
	}


	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "ExamBegin") {
			other.gameObject.SetActive(false);
			if (!Kaishikaoshi.isPlaying) {
				Kaishikaoshi.Play ();
			}

		}
        // Each entry sets step back to 1, which re-arms the stop evaluation in FixedUpdate.
        if (other.tag == "StopArea")
        {
            step = 1;
        }
        if (other.tag == "Tirgger30CM")
        {
            distanceToRL = 0;
			Debug.Log ("distanceToRL:" + distanceToRL);
		}
		if (other.tag == "Tirgger50CM")
        {
            distanceToRL = 1;
			Debug.Log ("distanceToRL:" + distanceToRL);
		}
        if (other.tag == "InPlace_2")
        {
            distanceToFL = 2;
		}
        if (other.tag == "InPlace_1" )
        {
            distanceToFL = 1;
		}
        if (other.tag == "InPlace_0")
        {
            distanceToFL = 0;
		}
        // Crossing this trigger before an indicator has been recorded passes 0.1 to Score.SetScore
        // and appends a reason; deactivating the trigger makes this fire once.
        if (other.tag == "Indiactor" && !IndiactorsOperating)
        {
			other.gameObject.SetActive(false);
			Score.SetScore (0.1f);
			IndiactorsOperating = false;
            Debug.Log("未打转向灯");
            TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
		}
        if (other.tag == "Finish")
        {
            Text.text = "得分："+ Mathf.Round(Score.CurrentScore * 100) + "分，恭喜合格！";
            Vector3 PlayerVector = this.gameObject.transform.position;
            Panel.transform.localPosition = new Vector3(0, 0, 0);
            Camera.transform.position = PlayerVector + new Vector3(5, 5, 5);
            Camera.transform.LookAt(PlayerVector);
            GameObject.FindWithTag("UpCamera").GetComponent<Camera>().depth = 2;
            EZReplayManager.get.useReplayGUI = true;
            GongXiHeGe.Play();
            Time.timeScale = 0;
		}
	}

	void OnTriggerExit (Collider other)
	{
        if (other.tag == "Tirgger30CM" )
        {
            distanceToRL = 1;
		}
        if ( other.tag == "Tirgger50CM" )
        {
            distanceToRL = 2;
		}
	}



	void FixedUpdate ()
	{
		Vector3 vel = gameObject.GetComponent<Rigidbody> ().velocity;
		speed = (float)System.Math.Round (vel.magnitude, 1);

		// The first physics step at rest with step 1 runs the whole evaluation and sets step to 2,
		// so it happens once per StopArea entry. Example: distanceToFL 1 with distanceToRL 0 gives
		// one 0.1 SetScore call for the front line and none for the side line.
		if (speed == 0 && step == 1) {
			TingCheDaoWei.Play ();
			Debug.Log ("distanceToRL:" + distanceToRL + "distanceToFL:" + distanceToFL);
            if (distanceToFL == 1 && FL)
            {
				Score.SetScore (0.1f);
				TextReason.text = TextReason.text + "汽车前保险杠未定于控制线上，扣10分。\n";
				FL = false;

			}
            if (distanceToFL == 2)
            {
				Score.SetScore (1f);
				TingCheDaoWei.Stop ();
				TextReason.text = TextReason.text + "汽车前保险杠未定于控制线上且超出50cm，扣100分。\n";
			}
            if (distanceToRL == 1 && RL)
            {
				Score.SetScore (0.1f);
                TextReason.text = TextReason.text + "车身距离路边缘线超出30cm，扣10分。\n";
				RL = false;
			}
            if (distanceToRL == 2)
            {
				Score.SetScore (1f);
				TingCheDaoWei.Stop ();
                TextReason.text = TextReason.text + "车身距离路边缘线超出50cm，扣100分。\n";
			}
			step = 2;
			// The countdown runs only while step stays 2; pulling away sets step 3, which ends its
			// loop.
			StartCoroutine (timerForDDTC (30));
			InPlaceMarker0.transform.position = new Vector3 (0f, -5, 0);
			InPlace_1_1.transform.position = new Vector3 (0f, -5, 0);
			InPlace_1_2.transform.position = new Vector3 (0f, -5, 0);
			InPlaceMarker2.transform.position = new Vector3 (0f, -5, 0);
			// The flag had to be set by the Right indicator while step was 1; clearing it
			// afterwards lets the Left check at steps 2 and 3 start fresh.
			if (!IndiactorsOperating)
            {
				Score.SetScore (0.1f);
				IndiactorsOperating = false;
                Debug.Log("未打转向灯");
                TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
			}
            else
            {
				IndiactorsOperating=false;
			}
		}
        if ( step == 1 && GameControlle.IndiactorStatus == "Right" )
        {
			IndiactorsOperating = true;
			Debug.Log (IndiactorsOperating);
		}
        if (step == 2 || step == 3)
        {
            if (GameControlle.IndiactorStatus == "Left")
            {
                IndiactorsOperating = true;
				Debug.Log (IndiactorsOperating);
            }
        }

        // Speed is rounded to one decimal, so the rounded value must be at least 0.2 to pass this
        // check. Moving off ends step 2, and handBrakePulled must have been set during that step.
        if (speed > 0.1 && step == 2)
        {
			step = 3;
            if (!handBrakePulled)
            {
				Score.SetScore (0.1f);
                TextReason.text = TextReason.text + "停车后未拉紧手刹，扣10分。\n";
			}
		}

	}

	/// <summary>
	/// Records the hand brake only while step is 2 and the ShouSha slider is at 1; at any other
	/// step or value it does nothing, and it never clears the flag.
	/// </summary>
	public void SetHandBrakePulled()
    {
        if (step == 2 && ShouSha.value == 1)

        {
			handBrakePulled = true;
		}
	}

    /// <summary>
    /// Each pass lasts about one second, five 0.04 s waits plus 0.8 s, while the text shrinks from
    /// scale 1.1 back to 1. From 30 it shows 29 down to 0. The red check runs before the decrement,
    /// so a top value of 10 turns the text red as it shows 9. When the top value reaches 0 with
    /// step still 2, the timeout panel appears and time pauses.
    /// </summary>
    IEnumerator timerForDDTC(float timeForDDTC)
    {
        while (timeForDDTC >= 0 && step == 2)
        {
            if (timeForDDTC == 0)
            {
                Text.text = "起步超时，成绩不合格！考试结束。";
                Vector3 PlayerVector = this.gameObject.transform.position;
                Panel.transform.localPosition = new Vector3(0, 0, 0);
                Camera.transform.position = PlayerVector + new Vector3(5, 5, -5);
                Camera.transform.LookAt(PlayerVector);
                EZReplayManager.get.useReplayGUI = true;
                KaoShiChaoShi.Play();
                Time.timeScale = 0;
				break;
            }
            if (timeForDDTC < 11)
            {
                timeForDDTCText.color = Color.red;
            }
            timeForDDTC--;
            timeForDDTCText.transform.localScale = new Vector3(1.1f, 1.1f, 0);
			timeForDDTCText.text = ((int)timeForDDTC).ToString ();

            yield return new WaitForSeconds(0.04f);
            timeForDDTCText.transform.localScale = new Vector3(1.07f, 1.07f, 0);

            yield return new WaitForSeconds(0.04f);
            timeForDDTCText.transform.localScale = new Vector3(1.05f, 1.05f, 0);

            yield return new WaitForSeconds(0.04f);
            timeForDDTCText.transform.localScale = new Vector3(1.03f, 1.03f, 0);

            yield return new WaitForSeconds(0.04f);
            timeForDDTCText.transform.localScale = new Vector3(1.02f, 1.02f, 0);

            yield return new WaitForSeconds(0.04f);
            timeForDDTCText.transform.localScale = new Vector3(1.01f, 1.01f, 0);

            yield return new WaitForSeconds(0.8f);
            timeForDDTCText.transform.localScale = new Vector3(1f, 1f, 0);
        }
    }

	void Update ()
	{
		currentScore = Score.CurrentScore;
	}

	/// <summary>
	/// Runs after Update has copied the score, so it compares this frame's value. A score of 0.7
	/// shows 70 and ends the exam, and isFinish keeps it from running again.
	/// </summary>
	void LateUpdate ()
	{
        if (!isFinish && currentScore < 0.79)
        {
			Time.timeScale = 0;
			Text.text = "成绩：" + Mathf.Round (currentScore * 100).ToString () + "分,不合格！考试结束。";
			Vector3 PlayerVector = this.gameObject.transform.position;
			Panel.transform.localPosition = new Vector3 (0, 0, 0);
			Camera.transform.position = PlayerVector + new Vector3 (5, 5, -5);
			Camera.transform.LookAt (PlayerVector);
			GameObject.FindWithTag("UpCamera").GetComponent<Camera>().depth = 2;
			EZReplayManager.get.useReplayGUI = true;
			AudioFailure.Play ();
			AudioFailure.loop = true;
			isFinish = true;
		}
	}
}
