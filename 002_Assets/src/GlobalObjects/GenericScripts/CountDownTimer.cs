/*
 * Drives a Text label that shows a time in milliseconds, moving it down or up by each physics
 * step's delta in FixedUpdate while the timer runs. Callers set the value through
 * CountdownTimeInMilli or CountUpTimeInMilli, which also pick the direction and redraw at once,
 * and then call StartCountdown to begin ticking. Up to three intermediate marks can fire a
 * callback as the value crosses them, and the completion callback fires when a countdown reaches
 * zero or a count-up reaches its end time. showPresentTime is the one place that writes the label,
 * and it can pause the timer by itself. OnApplicationPause stores the pause moment so the gap can
 * be applied on resume.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

internal class CountDownTimer : MonoBehaviour {
	[SerializeField]
	private Text countDownText;

	private long countdownTimeInMilli;
	private bool startCountdown;

	private long countUpEndTime;

	private CommonUtils.GenericCallback countdownCompleteCallback;

	private CommonUtils.GenericCallbackWithData intermediateCallback;
	private long firstCallTime;
	private long secondCallTime;
	private long thirdCallTime;

	private bool showFullCountdown;

	private bool countDown = true;
	private string prefix = "";
	private string postfix = "";

	/// <summary>
	/// -1 turns the threshold off, because showPresentTime only checks it when it is above zero.
	/// </summary>
	private long threshold = -1;

	private void Awake() {
		showPresentTime();
	}

	#region Internal functions

	//-----------------------------------------------
	// Internal functions
	//-----------------------------------------------
	private void showPresentTime() {
		string time;
		// When the value is above a set threshold, the short form is shown and the timer pauses.
		// For example, threshold 60000 and value 90000 shows the time but never ticks.
		if (threshold > 0 && countdownTimeInMilli > threshold) {
			time = Utilities.GetLeftOverTimeDisplay(countdownTimeInMilli, false);
			PauseTimer();
		} else {
			time = Utilities.GetLeftOverTimeDisplay(countdownTimeInMilli, showFullCountdown);

			// t is in seconds, so the limit of 3*60*60 = 10800 s equals 10,800,000 ms. This runs
			// on every redraw, so after StartCountdown such a value ticks for at most one
			// FixedUpdate step before it pauses again.
			long t = countdownTimeInMilli / 1000;
			if (!showFullCountdown && t > 3*60*60) {			//More than 3 hours.
				PauseTimer();
			}
		}
		countDownText.text = prefix + time + postfix;
	}

	/// <summary>
	/// Only a running timer records the pause. On resume, the difference
	/// Utilities.GetTimeDifference returns for the stored key is subtracted when counting down and
	/// added when counting up.
	/// </summary>
	private void OnApplicationPause(bool pause) {
		if (startCountdown) {
			if (pause) {
				LocalStorageUtils.storeLocally("timeInPause", System.DateTime.Now.Ticks);
			} else {
				long timeInPause = Utilities.GetTimeDifference("timeInPause");
				countdownTimeInMilli += countDown ? -timeInPause : timeInPause;
			}
		}
	}

	#endregion Internal functions

	#region Setters

	//-----------------------------------------------
	// Setters
	//-----------------------------------------------
	public string Prefix {
		set { prefix = value; }
	}

	public string Postfix {
		set { postfix = value; }
	}

	public bool ShowFullCountDown {
		set { showFullCountdown = value; }
	}

	public long Threshold {
		set { threshold = value; }
	}

	/// <summary>
	/// Setting this also sets the direction and redraws, but it does not start the timer.
	/// </summary>
	public long CountdownTimeInMilli {
		set {
			countdownTimeInMilli = value;
			countDown = true;
			showPresentTime();
		}
	}

	public long CountUpTimeInMilli {
		set {
			countdownTimeInMilli = value;
			countDown = false;
			showPresentTime();
		}
	}

	public long CountUpEndTime {
		set { countUpEndTime = value; }
	}

	public void SetCallback(CommonUtils.GenericCallback countdownCompleteCallback) {
		this.countdownCompleteCallback = countdownCompleteCallback;
	}

	public void SetIntermediateCallbacks(CommonUtils.GenericCallbackWithData intermediateCallback, long firstCallTime, long secondCallTime = 0, long thirdCallTime = 0) {
		this.intermediateCallback = intermediateCallback;

		this.firstCallTime = firstCallTime;
		this.secondCallTime = secondCallTime;
		this.thirdCallTime = thirdCallTime;
	}

	#endregion Setters

	#region Getters

	//-----------------------------------------------
	// Getters
	//-----------------------------------------------
	public bool IsTimerRunning {
		get { return startCountdown; }
	}

	#endregion Getters

	#region External functions

	//-----------------------------------------------
	// External functions
	//-----------------------------------------------
	public void StartCountdown() {
		startCountdown = true;
	}

	public void PauseTimer() {
		startCountdown = false;
	}

	//This will  NOT trigger countdownCompleteCallback unless param is true.
	public void KillTimer(bool callback) {
		if (!callback) {
			countdownCompleteCallback = null;
		}

		intermediateCallback = null;

		countdownTimeInMilli = 0;
		startCountdown = true;
	}

	#endregion External functions

	private void FixedUpdate() {
		if (!startCountdown) {
			return;
		}

		if (countDown) {
			//Countdown
			if (countdownTimeInMilli <= 0) {
				startCountdown = false;
				countdownTimeInMilli = 0;
				showPresentTime();
				countdownCompleteCallback?.Invoke();
			} else {
				// Seconds are converted to whole milliseconds by truncation, so 0.02 s becomes 20.
				long deltaTime = (long)(Time.deltaTime * 1000);

				// A mark fires when the value is at or above it now and at or below it after this
				// step. For example, mark 5000, value 5010 and delta 20 gives 4990, so it fires.
				// Because of else-if, at most one mark fires per step.
				if (intermediateCallback != null) {
					if (firstCallTime > 0 && countdownTimeInMilli >= firstCallTime && countdownTimeInMilli - deltaTime <= firstCallTime) {
						intermediateCallback(firstCallTime);
					} else if (secondCallTime > 0 && countdownTimeInMilli >= secondCallTime && countdownTimeInMilli - deltaTime <= secondCallTime) {
						intermediateCallback(secondCallTime);
					} else if (thirdCallTime > 0 && countdownTimeInMilli >= thirdCallTime && countdownTimeInMilli - deltaTime <= thirdCallTime) {
						intermediateCallback(thirdCallTime);
					}
				}

				countdownTimeInMilli -= deltaTime;
				showPresentTime();
			}
		} else {
			//Countup
			if (countUpEndTime <= 0 || countdownTimeInMilli < countUpEndTime) {
				long deltaTime = (long)(Time.deltaTime * 1000);

				if (intermediateCallback != null) {
					if (firstCallTime > 0 && countdownTimeInMilli <= firstCallTime && countdownTimeInMilli + deltaTime >= firstCallTime) {
						intermediateCallback(firstCallTime);
					} else if (secondCallTime > 0 && countdownTimeInMilli <= secondCallTime && countdownTimeInMilli + deltaTime >= secondCallTime) {
						intermediateCallback(secondCallTime);
					} else if (thirdCallTime > 0 && countdownTimeInMilli <= thirdCallTime && countdownTimeInMilli + deltaTime >= thirdCallTime) {
						intermediateCallback(thirdCallTime);
					}
				}

				countdownTimeInMilli += deltaTime;
				showPresentTime();
			} else {
				startCountdown = false;
				// Clamps to the end time so an overshooting step never shows a value past it.
				countdownTimeInMilli = countUpEndTime;
				showPresentTime();
				countdownCompleteCallback?.Invoke();
			}
		}
	}
}
