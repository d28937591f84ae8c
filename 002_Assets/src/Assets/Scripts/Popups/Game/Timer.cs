/*
 * Wraps a countdown text with glow effects and two spinning clock needles that run together.
 * StartTimer lights the glows and spins the needles. PauseTimer and StopTimer dim the glows and
 * reset the needles; StopTimer also ends the text timer, with an optional callback.
 */
using UnityEngine;
using CommonLib;
using DG.Tweening;

/*
* Class for Timer Screen
*/
public class Timer : MonoBehaviour
{
	[SerializeField]
	private CountDownTimer timerText;
	[SerializeField]
	private GameObject dullEffect;
	[SerializeField]
	private GameObject glowEffect;
	[SerializeField]
	private GameObject bgGlowEffect;
	[SerializeField]
	private Transform smallNeedle;
	[SerializeField]
	private Transform bigNeedle;

	/// <summary>
	/// Sets a count-down or count-up time on the text timer; it does not start it.
	/// </summary>
	public void SetTime (long timeInMilli, bool isCountDown = true)
	{
		if (isCountDown) {
			timerText.CountdownTimeInMilli = timeInMilli;
		} else {
			timerText.CountUpTimeInMilli = timeInMilli;
		}
	}

	public void SetCallback(CommonUtils.GenericCallback timeCompleteCallback){
		timerText.SetCallback (timeCompleteCallback);
	}

	public void StartTimer(){
		dullEffect.SetActive (false);
		glowEffect.SetActive (true);
		bgGlowEffect.SetActive (true);
		timerText.StartCountdown ();
		startNeedleAnimation ();
	}

	public void PauseTimer(){
		dullEffect.SetActive (true);
		glowEffect.SetActive (false);
		bgGlowEffect.SetActive (false);
		timerText.PauseTimer ();
		stopNeedleAnimation ();
	}

	public void StopTimer(bool callback){
		dullEffect.SetActive (true);
		glowEffect.SetActive (false);
		bgGlowEffect.SetActive (false);
		timerText.KillTimer (callback);
		stopNeedleAnimation ();
	}

	/// <summary>
	/// Running is read from the background glow, which only StartTimer turns on.
	/// </summary>
	public bool IsTimerRunning{
		get { return bgGlowEffect.activeSelf; }
	}

	private void stopNeedleAnimation(){
		// Kills the needle tweens without completing them, then snaps the needles to 270 and 0
		// degrees.
		DOTween.Kill (smallNeedle, false);
		DOTween.Kill (bigNeedle, false);
		smallNeedle.eulerAngles = new Vector3 (0, 0, 270);
		bigNeedle.eulerAngles = new Vector3 (0, 0, 0);
	}

	private void startNeedleAnimation(){
		// Stopping first keeps repeated starts from stacking tweens and starts each needle from
		// its reset angle. Infinite incremental loops keep adding the same rotation each cycle: 6
		// s for the small needle and 0.5 s for the big one.
		stopNeedleAnimation ();
		smallNeedle.DORotate (new Vector3 (0, 0, 90), 6).SetEase (Ease.Linear).SetLoops (-1, LoopType.Incremental);
		bigNeedle.DORotate (new Vector3 (0, 0, -180), 0.5f).SetEase (Ease.Linear).SetLoops (-1, LoopType.Incremental);
	}
}
