/*
 * Runs a reverse-parking driving exam on the player's car as a step counter from 0 to 12.
 * OnTriggerEnter and OnTriggerExit advance it when the car enters or leaves tagged marker
 * colliders, and FixedUpdate advances it when the car comes to rest, moving the next marker into
 * place each time. Between checkpoints FixedUpdate records the turn signal from
 * GameControlle.IndiactorStatus into IndiactorsOperating, which the next checkpoint consumes or
 * penalises, and times stops with the Timer coroutine. The exam ends on Finish at step 12, when
 * timerForDCRK runs out, or when LateUpdate sees the score below 0.79; each ending sets
 * Time.timeScale to 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class ReverseParkingTest : MonoBehaviour {
	/// <summary>
	/// Sequence: 0 to 1 on ExamBegin, 1 to 2 on Revers1stTime, 2 to 3 at rest, 3 to 4 entering
	/// InPlace, 4 to 5 leaving it, 5 to 6 at rest, 6 to 7 on Revers2ndTime, 7 to 8 at rest, 8 to 9
	/// entering InPlace, 9 to 10 leaving it, 10 to 11 at rest, 11 to 12 on Finish.
	/// </summary>
	int step = 0;
	public AudioSource AudioXiaYiKeMu;//下一科目
	public AudioSource AudioKeMu;//科目
	public AudioSource Kaishikaoshi;//开始考试
	public AudioSource StartReverseAudio;//开始倒车
	public AudioSource TingCheDaoWei;//停车倒位
	public AudioSource GongXiHeGe;//恭喜合格
	public AudioSource KaoShiChaoShi;//考试超时
	public AudioSource AudioFailure;//考试未通过
    public GameObject ExamBegin;
    public GameObject Revers1stTime;
    public GameObject Revers2ndTime;
	public GameObject InPlace_1;
	public GameObject InPlace_2;
	public GameObject Finish;
	float speed = 0;
	/// <summary>
	/// True while a stop is being timed or has already been handled; FixedUpdate starts a Timer
	/// only when it is false and clears it whenever the car moves.
	/// </summary>
	bool StartTimer = false;
	float time = 3f;
    public AudioSource music  ;
	public Text Text;
	public Text timeForDCRKText;
	public RectTransform Panel;
	public Camera Camera;
	public RawImage ScreenShot;
	bool isFinish = false;
	float currentScore = 0;
	/// <summary>
	/// Set true in FixedUpdate when the required signal is on at steps 3, 6, 7 and 11; each
	/// turn-signal check reads it and resets it to false, so one signal covers one checkpoint.
	/// </summary>
	bool IndiactorsOperating = false;
	public Text TextReason;
	// Use this for initialization
	void Start () {
		step = 0;
		StartTimer = false;
		time = 3f;
		// Plays the next-subject prompt now and the subject prompt one second later through
		// PlayAudioKeMu.
		AudioXiaYiKeMu.Play ();
		StartCoroutine(PlayAudioKeMu());
		isFinish = false;
	}

	IEnumerator PlayAudioKeMu(){
		yield return new WaitForSeconds (1.0f);
		AudioKeMu.Play ();
	}

    void OnTriggerEnter(Collider other)
    {
       if (other.tag == "ExamBegin" && step == 0)
        {
            step = 1;
			// Starts the 350-second exam countdown only once, because step 0 is left here.
			StartCoroutine (timerForDCRK(350f));
            other.transform.localPosition = new Vector3(0f, -1f, 0f);
			if (!Kaishikaoshi.isPlaying) {
				Kaishikaoshi.Play ();
			}
			Debug.Log ("step:" + step);
        }
       if (other.tag == "Revers1stTime" && step == 1)
        {
            step = 2;
			Debug.Log ("step:" + step);
        }
        if (other.tag == "Revers2ndTime" && step == 6)
        {
			step = 7;
			Debug.Log ("step:" + step);
			// Revers2ndTime at step 6 and InPlace at steps 3 and 8 each check the signal: without
			// it a 10-point reason line is added and Score.SetScore is called with 0.1; with it
			// the flag is cleared for the next check.
			if (!IndiactorsOperating) {
				other.gameObject.SetActive (false);
				Score.SetScore (0.1f);
				Debug.Log ("未打转向灯");
				TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
			} else {
				IndiactorsOperating = false;
			}

		}
		if (other.tag == "InPlace" && step == 3)
		{
			step = 4;
			Debug.Log ("step:" + step);
			if (!IndiactorsOperating) {
				Score.SetScore (0.1f);
				Debug.Log ("未打转向灯");
				TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
			} else {
				IndiactorsOperating = false;
			}
		}

		if (other.tag == "InPlace" && step == 8)
		{
			step = 9;
			Debug.Log ("step:" + step);
			if (!IndiactorsOperating) {
				Score.SetScore (0.1f);
				Debug.Log ("未打转向灯");
				TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
			} else {
				IndiactorsOperating = false;
			}

		}

		// Indiactor-tagged markers penalise at any step; deactivating the one that was hit keeps
		// it from penalising twice.
		if (other.tag == "Indiactor" && IndiactorsOperating == false) {
			other.gameObject.SetActive (false);
			Score.SetScore (0.1f);
			IndiactorsOperating = false;
			Debug.Log ("未打转向灯");
			TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
		}

		if (other.tag == "Finish" && step == 11)
		{
			step = 12;
            Debug.Log ("step:" + step);
            // Shows the score as a percentage, for example CurrentScore 0.9 gives 90.
            Text.text = "得分：" + Mathf.Round(Score.CurrentScore * 100) + "分，恭喜合格！";
            Vector3 PlayerVector = this.gameObject.transform.position;
            // The pass, time-out and failure endings all move Panel to its local origin, put the
            // camera 5 units off the car on each axis looking at it, enable the replay GUI and set
            // Time.timeScale to 0.
            Panel.transform.localPosition = new Vector3(0f, 0f, 0f);
            Camera.transform.position = PlayerVector+new Vector3(5f, 5f, 5f);
            
            Camera.transform.LookAt(PlayerVector);
            EZReplayManager.get.useReplayGUI = true;
            GongXiHeGe.Play();
            Time.timeScale = 0;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving InPlace after parking in it, at steps 4 and 9, lets the next at-rest check in
        // FixedUpdate run.
        if (other.tag == "InPlace" && step == 4)
        {
            step = 5;
        }
		Debug.Log ("step:" + step);
        if (other.tag == "InPlace" && step == 9)
        {
            step = 10;
            // At step 10 the Indiactor-tagged marker is moved into place for the final leg, where
            // its trigger checks the right signal recorded at step 11.
            GameObject indiactor = GameObject.FindWithTag("Indiactor");
            indiactor.transform.localPosition = new Vector3(-15.05f, 0f, 0f);
        }
		Debug.Log ("step:" + step);
    }
    void FixedUpdate()
    {
         // Speed is the velocity's magnitude rounded to one decimal, so it reads 0 below 0.05.
         Vector3 Velocity = this.gameObject.GetComponent<Rigidbody>().velocity;
        speed = (float)Math.Round(Velocity.magnitude, 1);
        // Each at-rest transition sets StartTimer, so the stop that completes a checkpoint is not
        // timed as a mid-way stop; it stays set until the car moves.
        if (speed == 0 && step==2)
        {
			if (!StartReverseAudio.isPlaying) {
				StartReverseAudio.Play ();
			}
			StartTimer = true;
            step = 3;
			Debug.Log("step:" + step);
            Revers1stTime.transform.localPosition = new Vector3(-16.35f, -1f, 0f);
        }
        if (speed == 0 && step == 5)
        {
			if (!TingCheDaoWei.isPlaying) {
				TingCheDaoWei.Play ();
			}
			StartTimer = true;
            step = 6;
			Debug.Log("step:" + step);
            Revers2ndTime.transform.localPosition = new Vector3(1.28f, 0f, 0f);
        }
        if (speed == 0 && step == 7)
        {
			if (!StartReverseAudio.isPlaying) {
				StartReverseAudio.Play ();
			}
			StartTimer = true;
            step = 8;
			Debug.Log("step:" + step);
            Revers2ndTime.transform.localPosition = new Vector3(1.28f, -1f, 0f);
        }
        if (speed == 0 && step == 10)
        {
			if (!TingCheDaoWei.isPlaying) {
				TingCheDaoWei.Play ();
			}
			StartTimer = true;
            step = 11;
			Debug.Log("step:" + step);
            Finish.transform.localPosition = new Vector3(-18.4f, 0f, 0f);
        }
				   
        // These are the steps that wait for movement or a trigger; a stop here starts Timer with
        // the time field, normally 3.
        if (speed == 0 &&
            (step == 1 || step == 3 || step == 4 || step == 6 || step == 8 || step == 9 || step == 11))
        {
            if (!StartTimer)
            {
                StartTimer = true;
                StartCoroutine("Timer", time);   
            }
        }
        // Any movement clears StartTimer and stops the running Timer, so only a full 3 seconds at
        // rest is penalised.
        if (speed != 0 && StartTimer == true)
        {
            StartTimer = false;
            StopCoroutine("Timer");
            time = 3f;
            Debug.Log("重新计时");
        }
        // A right signal is expected at steps 3 and 11 and a left one at steps 6 and 7.
        if (step == 3 && GameControlle.IndiactorStatus == "Right")
        {
            IndiactorsOperating = true;
            Debug.Log(IndiactorsOperating);
        }
		if (step == 6 && GameControlle.IndiactorStatus == "Left")
		{
			IndiactorsOperating = true;
			Debug.Log(IndiactorsOperating);
		}
		if (step == 7 && GameControlle.IndiactorStatus == "Left")
		{
			IndiactorsOperating = true;
			Debug.Log(IndiactorsOperating);
		}
		if (step == 11 && GameControlle.IndiactorStatus == "Right")
		{
			IndiactorsOperating = true;
			Debug.Log(IndiactorsOperating);
		}
    }

	public IEnumerator Timer(float time)
	{
        // With time 3 the loop decrements to 2, 1 and 0 with a one-second wait after each, so the
        // penalty comes about 3 seconds after the stop.
        while (StartTimer && time>= 0)
        {            
            if(time == 0)
            {
                if (!music.isPlaying)
                {
                    music.Play();
                }
                Score.SetScore(0.05f);
                TextReason.text = TextReason.text + "中途停车，扣5分。\n";
                // StartTimer stays true after the penalty, so FixedUpdate starts no new Timer until
                // the car has moved. One stop therefore costs at most one deduction.
                StartTimer = true;
                time = 3f;
                break;
            }
            --time;
            Debug.Log("daojishi:" + time);
            yield return new WaitForSeconds(1f);
        }
	}

	IEnumerator timerForDCRK(float timeForDCRK)
	{
		// Each pass lasts about one second: five 0.04-second waits and one 0.8-second wait while
		// the text scale steps back from 1.1 to 1. WaitForSeconds uses scaled time, so after any
		// ending sets timeScale to 0 the countdown stops.
		while (timeForDCRK >= 0)
		{            
			// Reached one tick after 0 is shown, about 350 seconds after the start, and ends the
			// exam as a time-out.
			if(timeForDCRK == 0)
			{
				Text.text = "考试超时，成绩不合格！考试结束。";
				Vector3 PlayerVector = this.gameObject.transform.position;
				Panel.transform.localPosition = new Vector3(0f, 0f, 0f);
				Camera.transform.position = PlayerVector+new Vector3(5f, 5f, 5f);
				Camera.transform.LookAt(PlayerVector);
				EZReplayManager.get.useReplayGUI = true;
                KaoShiChaoShi.Play();
				Time.timeScale = 0;	
				break;
			}
			// The check runs before the decrement, so the value 10 already displays as 9 in red,
			// and red shows from 9 down.
			if (timeForDCRK < 11) {
				timeForDCRKText.color = Color.red;
			}
			--timeForDCRK;
			timeForDCRKText.transform.localScale = new Vector3 (1.1f, 1.1f, 0f);
			// The displayed value is the decremented one, so from 350 the first number shown is
			// 349.
			timeForDCRKText.text = ((int)timeForDCRK).ToString ();
			yield return new WaitForSeconds(0.04f);
			timeForDCRKText.transform.localScale = new Vector3 (1.07f, 1.07f, 0f);
			yield return new WaitForSeconds(0.04f);
			timeForDCRKText.transform.localScale = new Vector3 (1.05f, 1.05f, 0f);
			yield return new WaitForSeconds(0.04f);
			timeForDCRKText.transform.localScale = new Vector3 (1.03f, 1.03f, 0f);
			yield return new WaitForSeconds(0.04f);
			timeForDCRKText.transform.localScale = new Vector3 (1.02f, 1.02f, 0f);
			yield return new WaitForSeconds(0.04f);
			timeForDCRKText.transform.localScale = new Vector3 (1.01f, 1.01f, 0f);
			yield return new WaitForSeconds(0.8f);
			timeForDCRKText.transform.localScale = new Vector3 (1f, 1f, 0f);
		}
	}
	void Update(){
		// Copies the score each frame so that LateUpdate compares the value read in this frame.
		currentScore = Score.CurrentScore;
    }
	void LateUpdate(){
		// isFinish makes the failure ending run only once; for example CurrentScore 0.75 shows 75
		// and the failure audio loops.
		if (!isFinish) {
			if (currentScore < 0.79) {
				Time.timeScale = 0;
				Text.text = "成绩：" + Mathf.Round(currentScore*100) + "分,不合格！考试结束。";
				Vector3 PlayerVector = this.gameObject.transform.position;
				Panel.transform.localPosition = new Vector3(0f, 0f, 0f);
				Camera.transform.position = PlayerVector+new Vector3(5f, 5f, 5f);
				Camera.transform.LookAt(PlayerVector);
				EZReplayManager.get.useReplayGUI = true;
				AudioFailure.Play ();
				AudioFailure.loop = true;
				isFinish = true;
			}
		}
	}
}
