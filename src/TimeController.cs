/*
 * Runs a minutes:seconds clock label. Update adds frame time while the clock is running and
 * formats the result. Start, stop, toggle and reset change the running flag and the counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeController : MonoBehaviour {
	public Text clockText;
	private float clockSeconds;
	bool startClock;
	bool tutorial;

	public void StartClock () {
		// StartClock begins at one second, while ResetClock sets it to zero and stops it.
		clockText.text = "00:01";
		clockSeconds = 1f;
		startClock = true;

	}

	public void StartTutorial(){
		tutorial = true;
	}
	public void StopTutorial(){
		tutorial = false;
	}
	
	public void StopClock(){
		startClock = false;
	}
	
	public void ToggleClock(){
		startClock = !startClock;
	}

	public int GetTime(){
		return (int)clockSeconds;
	}
	
	public void ResetClock(){
		startClock = false;
		clockSeconds  = 0;
		clockText.text = "00:00";
	}
	
	string ParseClockValue(){
		string parsed = string.Empty;
		// For example, 125.7 seconds gives 2 minutes and 5 seconds, shown as "02:05". From 100
		// minutes the label shows three minute digits.
		int minutes = (int)clockSeconds/60;
		int seconds = (int)clockSeconds - (minutes*60);
		parsed += (minutes>=10)?string.Empty+minutes: "0"+minutes;
		parsed += ":";
		parsed += (seconds>=10)?string.Empty+seconds: "0"+seconds;
		return parsed;
	}
	
	void Update () {
		if (startClock) {
			clockSeconds += Time.deltaTime;
			clockText.text = ParseClockValue();
		}
	}
}
