/*
 * Runs a ten-second warning countdown while this object overlaps a collider tagged GameArea, with
 * a looping alarm and an on-screen timer. Entering starts the Timer coroutine and leaving stops it
 * and hides the text; if the count reaches zero, a panel is shown and the game is paused.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class BeyondGameArea : MonoBehaviour
{
    public AudioSource BeyondGameAreaAudio;

    bool StartTimer;
    public Text TimerText;
	float time = 10;

    public RectTransform BeyondGameAreaPanel;

    // Use this for initialization
    void Start()
    {
        StartTimer = false;
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "GameArea")
        {
			// Checking isPlaying keeps a re-entry from restarting the alarm clip from its start.
			if (!BeyondGameAreaAudio.isPlaying) {
				BeyondGameAreaAudio.Play ();
				BeyondGameAreaAudio.loop = true;
			}
            StartTimer = true;
			// The timer text is placed at the origin while counting and parked at y 900 once the
			// count is over.
			TimerText.transform.localPosition = new Vector3 (0, 0,0);
            //倒计时
            StartCoroutine("Timer", time);
        }

    }

    public IEnumerator Timer(float time)
    {
        // From 10 the text shows 10, 9 and so on down to 1, one second apart; on the pass where
        // time is 0, the panel is shown, time scale is set to zero and StartTimer is cleared, so
        // the loop ends.
        while (StartTimer && time >= 0)
        {
            if (time == 0)
            {
                StartTimer = false;
                Debug.Log("计时结束");
				TimerText.transform.localPosition = new Vector3(0, 900, 0);
                BeyondGameAreaPanel.transform.localPosition = new Vector3 (0, 0, 0);
                Time.timeScale = 0;
				BeyondGameAreaAudio.Stop();
				time = 10;
            }
            TimerText.text = time.ToString();
            time--;
            yield return new WaitForSeconds(1f);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "GameArea")
        {
            // Clearing the flag and stopping the running countdown keeps it from going on after a
            // new entry.
            StartTimer = false;
            StopCoroutine("Timer");
            Debug.Log("计时结束");
			TimerText.transform.localPosition = new Vector3(0,900,0);
			BeyondGameAreaAudio.Stop();
			time = 10;

        }
	}
		
	// Update is called once per frame
	void Update () {

	}
}
