/*
 * Shows how puzzle or course scores are calculated. A negative question type shows the general
 * puzzle rating; otherwise it shows one course question type's scoring plus the pick-time bonus
 * panel. SetData chooses the rating list and header from stored socket messages, then a coroutine
 * fills one panel per rating entry, one frame at a time. When there are more entries than panels,
 * the first panel is cloned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;
using Messages;
using System.Collections;

public class PuzzleRatingDetailsPopup : BasePopup
{
	[SerializeField] PuzzleScoreDetailsPanel publishTimePanel;
	[SerializeField] List<PuzzleScoreDetailsPanel> puzzleScoreList;

	public void SetData (int questionType)
	{
		//if question type is -1 then the request is for the puzzle rating details
		ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
		List<PuzzleRatingCalculation> ratingList = null;
		// Any value of -1 or below selects the general puzzle rating, and the publish-time panel
		// is hidden because it only applies to stage scoring.
		if (questionType <= -1)
		{
			ratingList = abFeatures.puzzleRating;
			HeaderText = "Puzzle Score Calculation";
			publishTimePanel.gameObject.SetActive(false);
		}
		else
		{
			//else get stagewise-rating
			CourseScoreCalculation scoreCalculationMessage = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
			// The first entry whose questionType matches supplies the rating list.
			for (int i = 0, count = scoreCalculationMessage.scoreCalculationList.Count; i < count; i++)
			{
				if (scoreCalculationMessage.scoreCalculationList[i].questionType == questionType)
				{
					ratingList = scoreCalculationMessage.scoreCalculationList[i].scoreCalculation;
					break;
				}
			}

			// questionType is used directly as an index here, so it must fall within
			// courseQuestionType.
			HeaderText = abFeatures.courseQuestionType[questionType];
			//set pickTime bonus
			publishTimePanel.SetData(scoreCalculationMessage.pickTimeBonusList, scoreCalculationMessage.pickTimeList);
		}

		// For user type 1 this header replaces whichever one either branch set.
		if (PlayerInfo.Instance.userType == 1)
		{
			HeaderText = "Score Calculation Details";
		}

		StartCoroutine(setPuzzleScoreDetailsPanel(ratingList));
	}

	IEnumerator setPuzzleScoreDetailsPanel(List<PuzzleRatingCalculation> ratingCalculationList)
	{
		ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
		int totalPanels = puzzleScoreList.Count;
		// Every panel is hidden first, so panels left over from a longer earlier list stay hidden;
		// PuzzleScoreDetailsPanel.SetData reactivates each panel it fills.
		for (int i = 0; i < totalPanels; i++)
		{
			puzzleScoreList[i].gameObject.SetActive(false);
		}

		int totalData = ratingCalculationList.Count;
		// With 3 panels and 5 entries, the first 3 are reused and the loop below clones 2 more.
		int min = totalPanels < totalData ? totalPanels : totalData;
		for (int i = 0; i < min; i++)
		{
			// Waiting a frame before each panel spreads the layout work over several frames.
			yield return null;
			// difficultyLevel counts from 1, so level 1 reads puzzleDifficultyLevel[0].
			puzzleScoreList[i].SetData(ratingCalculationList[i], abFeatures.puzzleDifficultyLevel[ratingCalculationList[i].difficultyLevel-1]);
		}

		for (int i = totalPanels; i < totalData; i++)
		{
			yield return null;
			// The first panel serves as the template, so the list needs at least one panel. Each
			// clone is added to the list, so later calls reuse it.
			PuzzleScoreDetailsPanel newCell = (PuzzleScoreDetailsPanel) Instantiate(puzzleScoreList[0]);
			newCell.transform.SetParent(puzzleScoreList[0].transform.parent, false);
			newCell.SetData(ratingCalculationList[i], abFeatures.puzzleDifficultyLevel[ratingCalculationList[i].difficultyLevel-1]);
			puzzleScoreList.Add(newCell);
		}
	}
}
