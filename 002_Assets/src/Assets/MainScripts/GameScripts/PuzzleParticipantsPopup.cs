/*
 * Ranks puzzle or course participants in rows of pre-placed PuzzleParticipantRow views and
 * switches the header columns by question type. The puzzle SetData fills rows at once. The course
 * SetData only stores the data, rating rules and question type, and RefreshCourseListView later
 * filters that data by the selected group and builds the rows. A coroutine fills the rows one per
 * frame, reusing, cloning or hiding row views to match the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleParticipantsPopup : BasePopup {
	[SerializeField] private QuestionBatchesView batchesView;
	[SerializeField] private RectTransform contentTransform, headerTransform;
	[SerializeField] private List<PuzzleParticipantRow> puzzleParticipantList,
														 courseParticipantList,
														 videoTheoryParticipantList;

	[SerializeField] private Text timeBonus, fourthHeader, wrongAttempts, uniqueVariations, timeTaken, pickedAfter;
	[SerializeField] private GameObject line2, line4;
	/// <summary>
	/// Stays None unless the course SetData sets it; RefreshCourseListView uses it to choose the
	/// row list and headers.
	/// </summary>
	private MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

	private List<PlayerCourse> participantsData;
	private PuzzleRatingCalculation ratingCalculation;
	/// <summary>
	/// The running course row fill, kept so that a new group selection can stop it first.
	/// </summary>
	private Coroutine rowsCoroutine;

	protected override void Awake() {
		base.Awake();

		foreach (PuzzleParticipantRow puzzleParticipant in puzzleParticipantList) {
			puzzleParticipant.gameObject.SetActive(false);
		}

		foreach (PuzzleParticipantRow puzzleParticipant in courseParticipantList) {
			puzzleParticipant.gameObject.SetActive(false);
		}
	
		foreach (PuzzleParticipantRow puzzleParticipant in videoTheoryParticipantList) {
			puzzleParticipant.gameObject.SetActive(false);
		}
	}

	public void SetData(List<PlayerPuzzle> participantsData, PuzzleRatingCalculation ratingCalculation) {
		enableVideoTheoryHeader(false);
		fourthHeader.text = "Total\nScore";
		showBatchesView(false);

		StartCoroutine(SetDataCoroutine(participantsData, ratingCalculation, puzzleParticipantList, MessageDataConstants.CourseQuestionType.None));
	}

	public void SetData(List<PlayerCourse> participantsData, PuzzleRatingCalculation ratingCalculation, MessageDataConstants.CourseQuestionType questionType, ChatGroup selectedGroup, List<ChatGroup> assignedGroup, CommonUtils.GenericCallbackWithData groupChangeCallback) {
		this.participantsData = participantsData;
		this.ratingCalculation = ratingCalculation;
		this.questionType = questionType;

		enableVideoTheoryHeader(questionType == MessageDataConstants.CourseQuestionType.Theory ||
								questionType == MessageDataConstants.CourseQuestionType.Video);

		// The batch picker appears only when groups are assigned, and showing it also moves the
		// header and content area.
		if (assignedGroup.Count > 0) {
			showBatchesView(true);
			batchesView.SetBatchList(assignedGroup, groupChangeCallback, selectedGroup);
		} else {
			showBatchesView(false);
		}
	}

	private void showBatchesView(bool show) {
		batchesView.gameObject.SetActive(show);

		// Header Y is measured down from the popup's top. For a popup 1000 high this is 415, which
		// puts the header at 355 with batches and 420 without, while the content's top inset grows
		// from 80 to 140 to make room.
		float startYPos = popupSize.y * 0.5f - 85f;

		if (show) {
			headerTransform.localPosition = new Vector2(headerTransform.localPosition.x, startYPos - 60f);
			contentTransform.offsetMax = new Vector2(contentTransform.offsetMax.x, -140f);
		} else {
			headerTransform.localPosition = new Vector2(headerTransform.localPosition.x, startYPos + 5f);
			contentTransform.offsetMax = new Vector2(contentTransform.offsetMax.x, -80f);
		}
	}

	public void RefreshCourseListView(ChatGroup selectedGroup) {
		List<PlayerCourse> filteredData = new List<PlayerCourse>();
		List<long> idList = new List<long>();

		// Keeps only non-coach participants who belong to the group; a null group leaves the list
		// empty, so every row gets hidden.
		if (selectedGroup != null) {
			foreach (BasePlayer player in selectedGroup.membersList) {
				idList.Add(player.playerId);
			}

			foreach (PlayerCourse course in participantsData) {
				if (!course.isCoach && idList.Contains(course.playerId)) {
					filteredData.Add(course);
				}
			}
		}

		// Stops the previous fill so that two coroutines don't write the same rows.
		if (rowsCoroutine != null) {
			StopCoroutine(rowsCoroutine);
		}

		if (questionType == MessageDataConstants.CourseQuestionType.Theory || questionType == MessageDataConstants.CourseQuestionType.Video) {
			enableVideoTheoryHeader(true);
			rowsCoroutine = StartCoroutine(SetDataCoroutine(filteredData, ratingCalculation, videoTheoryParticipantList, questionType));
		} else {
			enableVideoTheoryHeader(false);
			fourthHeader.text = "Pick-time\nBonus";
			rowsCoroutine = StartCoroutine(SetDataCoroutine(filteredData, ratingCalculation, courseParticipantList, questionType));
		}
	}
	
	private IEnumerator SetDataCoroutine<T>(List<T> participantsData, PuzzleRatingCalculation ratingCalculation, List<PuzzleParticipantRow> participantRows, MessageDataConstants.CourseQuestionType questionType) where T : BaseSolvePlayer {
		int totalRowData = participantsData.Count;

		List<T> newParticipantsList = new List<T>();

		for (int i = 0; i < totalRowData; i++) {
			// Lists only participants with status 1 or some recorded time; each one's rank is its
			// position in this filtered list.
			if (participantsData[i].status == 1 || participantsData[i].timeTaken > 0) {
				newParticipantsList.Add(participantsData[i]);
			}
		}

		totalRowData = newParticipantsList.Count;

		int totalRowViews = participantRows.Count;
		int min = totalRowData < totalRowViews ? totalRowData : totalRowViews;

		// Each step waits a frame, which spreads row setup over several frames. With 7 entries and
		// 5 rows, this loop fills rows 1 to 5, two clones are added below and nothing is hidden;
		// with 3 entries, rows 4 and 5 are hidden.
		for(int i = 0; i < min; i++) {
			yield return null;
			participantRows[i].SetData(i + 1, newParticipantsList[i], ratingCalculation, questionType);
		}

		for (int i = totalRowViews; i < totalRowData; i++) {
			yield return null;
			// Extra rows are clones of the first row under the same parent and are added to the
			// list, so later fills reuse them.
			PuzzleParticipantRow participantRow = Instantiate(participantRows[0]);
			participantRow.transform.SetParent(participantRows[0].transform.parent, false);
			participantRow.SetData(i + 1, newParticipantsList[i], ratingCalculation, questionType);
			participantRows.Add(participantRow);
		}

		for(int i = min; i < totalRowViews; i++) {
			yield return null;
			participantRows[i].gameObject.SetActive(false);
		}
	}

	private void enableVideoTheoryHeader(bool enable) {
		// Theory and video questions hide the score columns and show time taken and picked-after
		// instead.
		timeBonus.gameObject.SetActive(!enable);
		fourthHeader.gameObject.SetActive(!enable);
		wrongAttempts.gameObject.SetActive(!enable);
		uniqueVariations.gameObject.SetActive(!enable);
		line2.SetActive(!enable);
		line4.SetActive(!enable);

		timeTaken.gameObject.SetActive(enable);
		pickedAfter.gameObject.SetActive(enable);
	}
}
