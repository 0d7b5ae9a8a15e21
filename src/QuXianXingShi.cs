/*
 * Runs an exercise in which stopping is not allowed. After the start trigger sets step to 1, any
 * stop lasting about three seconds fails the exam through Timer, and movement cancels the
 * countdown. Reaching Finish shows the score and pauses, while LateUpdate fails the exam once if
 * the copied Score.CurrentScore falls below 0.79.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class QuXianXingShi : MonoBehaviour {

    int step;
	public AudioSource AudioXiaYiKeMu;
	public AudioSource AudioKeMu;
	public AudioSource Kaishikaoshi;
	public AudioSource GongXiHeGe;
	public AudioSource AudioFailure;

	public GameObject ExamBegin;
	public GameObject Finish;

	float speed;
	bool StartTimer;
	float time;
	public AudioSource AudioZhongTuTingChe;
	public Text Text;

	public RectTransform Panel;

	public Camera Camera;
	public RawImage ScreenShot;
	public Text TextReason;

	bool isFinish;
	float currentScore;
	bool IndiactorsOperating; //判断是否正确使用信号灯

    // Use this for initialization
    void Start ()
	{
		step = 0;
		StartTimer = false;
		time = 3;

		AudioXiaYiKeMu.Play();
        StartCoroutine(PlayAudioKeMu());
    }

    IEnumerator PlayAudioKeMu()
    {
        yield return new WaitForSeconds(1f);
        AudioKeMu.Play();
    }

    void DaoCheRuKuNode ()
	{
	}

	void OnTriggerEnter (Collider other)
	{
		if ( other.tag == "ExamBegin" && step == 0) {
			step= 1;
			// Moving the start trigger below the track keeps it from firing again.
			other.transform.localPosition = new Vector3(0,-1,0);
            if (!Kaishikaoshi.isPlaying)
            {
                Kaishikaoshi.Play();
            }
			Debug.Log ("step:" + step );
		}

		if ( other.tag == "Finish")
        {
			step = 1;
			Debug.Log ("step:" + step );
			// The score is multiplied by 100 without rounding here, while LateUpdate rounds it
			// with Mathf.Round.
			Text.text = "得分：" + Score.CurrentScore * 100 + "分，恭喜合格！";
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
		

	void FixedUpdate ()
	{
		Vector3 vel = gameObject.GetComponent<Rigidbody> ().velocity;
		speed = (float)System.Math.Round (vel.magnitude, 1);


		//计时运动
		if (speed == 0 && step == 1 && !StartTimer)
        {
			// StartTimer keeps a second coroutine from starting on each physics step, and starting
			// by name lets StopCoroutine("Timer") stop it.
			StartTimer = true;
			StartCoroutine ("Timer", time);
		}

		//计时停止
		if ( speed != 0 && StartTimer)
        {
			// Any movement clears the flag, stops the countdown and restores three seconds for the
			// next stop.
			StartTimer = false;
			StopCoroutine ("Timer");
			time = 3;
			Debug.Log ( "重新计时");

		}
    
    }



	/// <summary>
	/// With time 3, the loop waits one second per pass down to 0, then shows the fail text, places
	/// the camera at offset (5, 5, 5) looking at the car, enables the replay GUI, plays the clip
	/// once and pauses time.
	/// </summary>
	public IEnumerator Timer(float time)
    {
        while (StartTimer && time >= 0)
        {
            if (time == 0)
            {
				Debug.Log ("计时结束");
				Text.text = "中途停车,扣100分,成绩不合格";
                Vector3 PlayerVector = this.gameObject.transform.position;
                Panel.transform.localPosition = new Vector3(0, 0, 0);
                Camera.transform.position = PlayerVector + new Vector3(5, 5, 5);
                Camera.transform.LookAt(PlayerVector);
                EZReplayManager.get.useReplayGUI = true;
                if (!AudioZhongTuTingChe.isPlaying) {
                    AudioZhongTuTingChe.Play ();
                }
				Time.timeScale = 0;
				time = 3;
				break;
            }
            time--;
            Debug.Log("daojishi:" + time);
            yield return new WaitForSeconds(1f);
        }
    }

	void Update ()
	{
		currentScore = Score.CurrentScore;
	}

	void LateUpdate ()
	{
        // A score of 0.7 shows 70 and fails the exam; isFinish makes this run once.
        if (!isFinish && currentScore < 0.79)
        {
			Time.timeScale = 0;
			Text.text = "成绩：" + Mathf.Round (currentScore * 100).ToString () + "分,不合格！考试结束。";
			Vector3 PlayerVector = this.gameObject.transform.position;
			Panel.transform.localPosition = new Vector3 (0, 0, 0);
			Camera.transform.position = PlayerVector + new Vector3 (5, 5, 5);
			Camera.transform.LookAt (PlayerVector);
			GameObject.FindWithTag("UpCamera").GetComponent<Camera>().depth = 2;
			EZReplayManager.get.useReplayGUI = true;
			AudioFailure.Play ();
			AudioFailure.loop = true;
			isFinish = true;
		}
	}
}
