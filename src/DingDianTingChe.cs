/*
 * Scores a stop-and-go exercise with a step counter driven by trigger colliders and by whether the
 * rigidbody has come to rest. OnTriggerEnter and OnTriggerExit raise step as marker triggers are
 * passed. FixedUpdate reacts to stops at given steps by writing deduction text, playing prompts
 * and moving markers, and at other steps starts a three-second Timer that fails the exam if the
 * car stays stopped. Any movement cancels that Timer and resets it to three seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DingDianTingChe : MonoBehaviour
{

    /// <summary>
    /// Progress counter: 0 before the start trigger, raised by each marker trigger, and set to 12
    /// by Finish.
    /// </summary>
    int step;
	public AudioSource AudioXiaYiKeMu;
	public AudioSource AudioKeMu;
	public AudioSource Kaishikaoshi;
	public AudioSource ReverseStartAudio;
	public AudioSource TingCheDaoWei;
	public GameObject ExamBegin;
	public GameObject Revers1stTime;
	public GameObject Revers2ndTime;
	public GameObject InPlaceMarker1;
	public GameObject InPlaceMarker2;
    public GameObject Finish;

    float speed;
    bool StartTimer;
    float time;
    public AudioSource music ;
    string BuDaoWei = string.Empty;
    string HorizontalBuDaoWei = string.Empty;
    public Text Text;
    public Text Text2;


    public RectTransform Panel;

    public Camera Camera;
    public RawImage ScreenShot;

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

	void OnTriggerStay ( Collider other )
	{
	}

	void OnTriggerEnter ( Collider other )
	{
		if ( other.tag == "ExamBegin" && step == 0)
        {
			step ++;
			// Moving the trigger below the track keeps it from firing again.
			other.transform.localPosition = new Vector3 (0, -1, 0);
			if (!Kaishikaoshi.isPlaying) {
				Kaishikaoshi.Play ();
			}
            Debug.Log ("step:" + step);
		}

        if (other.tag == "QianHou")
        {
            step++;
            other.transform.localPosition = new Vector3(0, -10, 0);
            Debug.Log("step:" + step );
		}

        if (other.tag == "InPlace" )
        {
            step++;
            other.transform.localPosition = new Vector3(0, -10, 0);
            Debug.Log("step:" + step );
		}

        if (other.tag == "Chuqu")
        {
            step++;
            other.transform.localPosition = new Vector3(0, -10, 0);
            Debug.Log("step:" + step );
		}

        // Leaves step unchanged; its message is put in front of the fore-and-aft text written when
        // the car stops.
        if (other.tag == "Left" )
        {
			other.transform.localPosition = new Vector3 (0, -10, 0);
			HorizontalBuDaoWei = "停车超过边线30公分扣10分！";
            Debug.Log("step:" + step );
		}

        if ( other.tag == "Finish")
        {
            step = 12;
            Debug.Log("step:" + step );

			Time.timeScale = 0f;

		}
	}

    void OnTriggerExit(Collider other)
    {
        // Only an exit at step 4 counts, and only an InPlace exit at step 9 jumps to 10, so exits
        // at other steps change nothing.
        if (other.tag == "Chuqu" && step == 4)
        {
            step++;
        }
        Debug.Log("step:" + step);
        if (other.tag == "InPlace" && step == 9)
        {
            step = 10;
        }
        Debug.Log("step:" + step);

    }

	void FixedUpdate()
    {
		Vector3 vel = gameObject.GetComponent<Rigidbody> ().velocity;
		// Rounding to one decimal makes any speed below 0.05 count as stopped, e.g. 0.04 rounds
		// to 0.
		speed = (float)System.Math.Round (vel.magnitude, 1);
		// A stop at step 2 or 4 writes the deduction text and sets StartTimer, so the countdown
		// check further down does not start Timer for these stops.
		if ( speed == 0 )
        {
            if ( step == 2 || step == 4 )
            {
				BuDaoWei = "前后不到位扣10分！";
                StartTimer = true;
				Text2.text = HorizontalBuDaoWei + BuDaoWei;
                Debug.Log("step:" + step );
			}
		}

        if (speed == 0 && step == 3 )
        {
            StartTimer = true;
            BuDaoWei = "前后到位不扣分！！";
            Debug.Log("step:" + step );
            Text2.text = HorizontalBuDaoWei + BuDaoWei;
        }
    
        //倒车入库1
        if ( speed == 0 && step == 7 )
        {
			if (!ReverseStartAudio.isPlaying) {
				ReverseStartAudio.Play ();
			}
			StartTimer = true;
			step = 8;
            Debug.Log("step:" + step );
			Revers2ndTime.transform.localPosition = new Vector3 (1.28f, -1, 0);

		}
		//倒车入库2
		if ( speed == 0 && step == 10 )
        {
			if (!TingCheDaoWei.isPlaying) {
				TingCheDaoWei.Play ();
			}
			StartTimer = true;
			step = 11;
            Debug.Log("step:" + step );
			Finish.transform.localPosition = new Vector3 (-18.4f, 0, 0);
		}

        //计时运动
		if ( speed == 0 )
        {
			// StartTimer guards against starting a second Timer on every physics step while the
			// car stays at rest.
			if (step == 1 || step == 5 || step == 4 || step == 6 || step == 8 || step == 9 || step == 11 )
            {
                if (!StartTimer)
                {
                    StartTimer = true;
                    StartCoroutine ("Timer", time);
                }
			}
		}
		//计时停止
		if ( speed != 0 && StartTimer)
        {
		    // Stopping the running Timer at once makes the countdown restart from 3 on the next stop.
		    StartTimer = false;
		    StopCoroutine ("Timer");
			time = 3;
            Debug.Log ( "重新计时");
		}
    }



    /// <summary>
    /// With time 3, each pass counts down 3, 2, 1, 0 one second apart, so after about three seconds
    /// stationary the fail panel appears, the camera is placed at offset (5, 5, 5) looking at the
    /// car, the replay GUI is enabled and time is paused; break ends the coroutine.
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
                if (!music.isPlaying) {
                    music.Play ();
                }
				Time.timeScale = 0;
				time = 3;
				break;
            }
            time--;
			Debug.Log("daojishi:" + time );
            yield return new WaitForSeconds(1f);
        }
    }

}
