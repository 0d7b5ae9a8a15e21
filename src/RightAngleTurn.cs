/*
 * Runs a turn exercise in which the car must not stay stopped and should have the Left indicator
 * on before crossing a trigger. After the start trigger sets step to 1, FixedUpdate starts a
 * three-second Timer on each stop and cancels it on movement, and it records the Left indicator.
 * Entering the indicator trigger without it passes a deduction to Score. Finish sets step to 2,
 * shows the rounded score and pauses time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RightAngleTurn : MonoBehaviour {

    int step;
	public AudioSource AudioXiaYiKeMu;
	public AudioSource AudioKeMu;
	public AudioSource Kaishikaoshi;
	public AudioSource GongXiHeGe;

    public GameObject ExamBegin;
    public GameObject Finish;

    float speed;
    bool StartTimer;
    float time;
    public AudioSource music ;
    public Text Text;


    public RectTransform Panel;

    public Camera Camera;
    public RawImage ScreenShot;
    /// <summary>
    /// Static, so shared by every instance; ChangingLights flips it between true and false.
    /// </summary>
    public static bool Lights = false;

	bool Step1Lights;
	bool Step2Lights;
	bool IndiactorsOperating;
	public Text TextReason;
   
    public void ChangingLights(){
        if (Lights == false){
			Lights = true;
		} else {
			Lights = false;
		}
    }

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
			other.transform.localPosition = new Vector3(0,-1,0);
			if (!Kaishikaoshi.isPlaying) {
				Kaishikaoshi.Play ();
			}
			Debug.Log ("step:" + step );
		}
		// Entering this trigger at step 1 before the Left indicator has been seen passes 0.1 to
		// Score.SetScore and appends a reason.
		if (other.tag == "Indiactor" && step == 1 && !IndiactorsOperating)
		{
			Score.SetScore (0.1f);
			Debug.Log("未打转向灯");
			TextReason.text = TextReason.text + "未正确使用转向灯，扣10分。\n";
		}
        if (other.tag == "Finish")
        {
			// With step at 2, the idle countdown in FixedUpdate can no longer start, since it
			// needs step 1.
			step = 2;
		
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


    void FixedUpdate()
    {
        Vector3 vel = gameObject.GetComponent<Rigidbody>().velocity;
        speed = (float)System.Math.Round(vel.magnitude, 1);


        //计时运动
        if (speed == 0 && step == 1 && !StartTimer)
        {
            StartTimer = true;
            StartCoroutine("Timer", time);

        }

        //计时停止
        if (speed != 0 && StartTimer)
        {
            StartTimer = false;
            StopCoroutine("Timer");
            time = 3;
            Debug.Log("重新计时");
        }

		// Once seen at step 1, the flag stays true for the rest of the run.
		if (step == 1 && GameControlle.IndiactorStatus == "Left") {
			IndiactorsOperating = true;
		}
	}



    /// <summary>
    /// With time 3, the loop waits one second per pass until time reaches 0, about three seconds
    /// stationary. It then shows the fail text, aims the camera at the car, enables replay, plays
    /// the clip and pauses time.
    /// </summary>
    public IEnumerator Timer(float time)
    {
        while (StartTimer && time >= 0)
        {
            if (time == 0)
            {
                Debug.Log("计时结束");
				Text.text = "中途停车,扣100分,成绩不合格";
                Vector3 PlayerVector = this.gameObject.transform.position;
                Panel.transform.localPosition = new Vector3(0, 0, 0);
                Camera.transform.position = PlayerVector + new Vector3(5, 5, 5);
                Camera.transform.LookAt(PlayerVector);
                EZReplayManager.get.useReplayGUI = true;
				if (!music.isPlaying) {
					music.Play ();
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

}
