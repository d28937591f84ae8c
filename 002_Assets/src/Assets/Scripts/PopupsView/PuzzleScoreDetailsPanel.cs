/*
 * Turns a list of time thresholds and matching score bonuses into two side-by-side text columns,
 * then resizes the panel's height to fit them. The last bonus is labelled "Unsolved", and its time
 * value is not shown. The puzzle-rating overload also fills the difficulty header and the score
 * lines, while the pick-time overload fills only the time columns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;
using Messages;

public class PuzzleScoreDetailsPanel : MonoBehaviour
{
	/// <summary>
	/// Fixed height of the panel's other content; the time text's preferred height is added on top
	/// of it.
	/// </summary>
	[SerializeField] int BASE_HEIGHT = 270;
	[SerializeField] RectTransform mySize;
	[SerializeField] Text detailsHeader;
	[SerializeField] Text scoreValue;
	[SerializeField] Text timeDetails;
	[SerializeField] Text timeValues;
	
	//this data is for the puzzle rating
	public void SetData(PuzzleRatingCalculation ratingCalculation, string difficultyName)
	{
		string details = "";
		string values = "";
		int timeCount = ratingCalculation.timeList.Count;
		// The loop stops before the last entry, so both lists need at least one item, and the
		// bonus list must be at least as long as the time list. Times t0, t1, t2 with bonuses 5,
		// 2, -3 give the rows "< t0 = + 5", "< t1 = + 2" and "Unsolved = - 3".
		for (int i = 0; i < timeCount - 1; i++)
		{
			details += "< " + Utilities.GetTimeDisplay(ratingCalculation.timeList[i]) + " =\n";
			// The sign is written apart from the absolute value, so -3 shows as "- 3".
			values += (ratingCalculation.timeBonusList[i] < 0 ? "- " : "+ ") + Mathf.Abs(ratingCalculation.timeBonusList[i]) + "\n";
		}
		details += "Unsolved =";
		values += (ratingCalculation.timeBonusList[timeCount-1] < 0 ? "- " : "+ ") + Mathf.Abs(ratingCalculation.timeBonusList[timeCount-1]);

		detailsHeader.text = difficultyName + " Difficulty";
		// Two lines: the correct-variation score above the wrong-attempt value.
		scoreValue.text = ratingCalculation.correctVariation + "\n" + ratingCalculation.wrontAttempt;
		timeDetails.text = details;
		timeValues.text = values;

		gameObject.SetActive(true);
		// For example, a base of 270 and a text preferred height of 90 give a panel height of 360.
		mySize.sizeDelta = new Vector2(mySize.sizeDelta.x, BASE_HEIGHT + timeDetails.preferredHeight);
	}

	//this data is for the pickTime
	public void SetData(List<int> timeBonusList, List<long> timeValueList)
	{
		string details = "";
		string values = "";
		// The row count comes from the time list, and the bonus list is read at the same indices.
		int timeCount = timeValueList.Count;
		for (int i = 0; i < timeCount - 1; i++)
		{
			details += "< " + Utilities.GetTimeDisplay(timeValueList[i]) + " =\n";
			values += (timeBonusList[i] < 0 ? "- " : "+ ") + Mathf.Abs(timeBonusList[i]) + "\n";
		}
		details += "Unsolved =";
		values += (timeBonusList[timeCount-1] < 0 ? "- " : "+ ") + Mathf.Abs(timeBonusList[timeCount-1]);

		timeDetails.text = details;
		timeValues.text = values;

		gameObject.SetActive(true);
		mySize.sizeDelta = new Vector2(mySize.sizeDelta.x, BASE_HEIGHT + timeDetails.preferredHeight);
	}
}
