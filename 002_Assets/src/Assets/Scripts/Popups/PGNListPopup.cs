/*
 * Loads PGN game records, either from a local file picked by the user or from a server course
 * question list, wraps each in PGNLinkData, and shows them in a scroll panel one page of up to 50
 * at a time. Both loading coroutines clear dataList, rebuild totalData, reset the page to the
 * first range and then refresh the list and the select-all mark. Selection lives in each item's
 * IsSelected, and the check mark is derived from it. Selected items can be saved to the server in
 * batches or shared through an assign popup, whose outcome is applied when AssignUnassignResponse
 * is called. storedFile is set only for server lists and decides how saving and hiding behave.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class PGNListPopup : BasePopup {

	[SerializeField]
	private Transform warsListHolder;
	[SerializeField]
	private Text rangeText;
	[SerializeField]
	private GameObject selectAllButton;
	[SerializeField]
	private Text selectAllText;
	[SerializeField]
	private GameObject rightMark;
	[SerializeField]
	private GameObject halfSelectionMark;
	[SerializeField]
	private GameObject loadButton;
	[SerializeField]
	private GameObject shareButton;
	[SerializeField]
	private GameObject saveButton;
	[SerializeField]
	private GameObject newQuestionButton;

	/// <summary>
	/// Created in Awake from a prefab under warsListHolder; every page of items is handed to it.
	/// </summary>
	private WarsScrollPanel uploadedWarsList;
	private List<PGNLinkData> dataList = new List<PGNLinkData>();
	private const int RANGE = 50;
	/// <summary>
	/// Count of items that produced data, which also equals dataList.Count once a load finishes;
	/// used as the loop bound in OnShareClick.
	/// </summary>
	private int totalData;
	/// <summary>
	/// Tells whether the current list came from a course question list; CheckForData compares it
	/// with the requested mode before overwriting it.
	/// </summary>
	private bool isLoadingCoachingData;
	/// <summary>
	/// Null after a local file load and set by OnCourseQuestionListResponse, so saving, sharing and
	/// hidePopup all branch on it.
	/// </summary>
	private FileStructureNode storedFile;
	/// <summary>
	/// rangeMin and rangeMax are 1-based and inclusive, so 1 and 50 mean dataList indexes 0 to 49.
	/// </summary>
	private int rangeMin = 1;
	private int rangeMax = RANGE;

	protected override void Awake() {
		uploadedWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform, true);
		uploadedWarsList.SetPanelType(MessageDataConstants.WarsListType.UploadedWars);
		uploadedWarsList.FlipArrow();
		base.Awake();
	}

	/// <summary>
	/// With nothing loaded it opens the file dialog at once. With data already present it only
	/// refreshes the view when the mode changed, which is why isLoadingCoachingData is written
	/// after the comparison.
	/// </summary>
	public void CheckForData(bool isForNewFile, bool isCourseQuestionList) {
		loadButton.SetActive(true);
		shareButton.SetActive(false);
		saveButton.SetActive(isCourseQuestionList);
		selectAllButton.SetActive(isCourseQuestionList);
		storedFile = null;
		newQuestionButton.SetActive(false);
		if (dataList.Count <= 0) {
			rangeText.text = "";
			LoadPGN(false);
		} else if (isLoadingCoachingData != isCourseQuestionList) {
			uploadedWarsList.RefreshListView(isCourseQuestionList);
		}
		isLoadingCoachingData = isCourseQuestionList;
	}

	public void LoadPGN(bool playSound = true) {
		if (playSound) {
			AudioObject.Instance.PlayButtonClick();
		}
		UtilsLayer.Instance.ShowLoadFileDialog("Load PGN File", "PGN Files", new string[] {"pgn"}, (path) => {
			string pathStr = path.ToString();
			// Takes the name between the last '/' and a four-character extension:
			// "/games/open.pgn" gives startIndex 7 and length 15 - 4 - 7 = 4, so the header reads
			// "open". With no '/', startIndex becomes 0.
			int startIndex = pathStr.LastIndexOf('/') + 1;
			int length = pathStr.Length - 4 - startIndex;
			rangeText.text = "Loading PGN Data";
			HeaderText = pathStr.Substring(startIndex, length);
			StartCoroutine(SetupPGNData(pathStr, 0, 0));
		});
	}

	/// <summary>
	/// Yields once per game so the busy cursor and UI keep updating during large files. A local
	/// load passes 0 for both IDs.
	/// </summary>
	private IEnumerator SetupPGNData(string loadPath, long pgnID, long fileID) {
		PopupLayer.Instance.ShowBusyCursor();
		yield return null;
		string fullPGNList = Utilities.ReadFileAsString(loadPath);
		string[] split = { "[Event " };
		dataList.Clear();
		// Splitting on "[Event " removes that tag from each piece, so it is added back before
		// parsing. Any text before the first tag becomes an entry too and is kept only if SetData
		// reports HasData.
		string[] gameList = fullPGNList.Split(split, StringSplitOptions.RemoveEmptyEntries);
		int totalGames = gameList.Length;
		totalData = 0;
		for (int i = 0; i < totalGames; i++) {
			PGNLinkData data = new PGNLinkData();
			yield return null;
			data.SetData(split[0] + gameList[i], pgnID, fileID);
			// Every loaded game starts selected, so the select-all mark shows fully checked after
			// loading.
			data.IsSelected = true;
			if (data.HasData) {
				totalData++;
				dataList.Add(data);
				data.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, null, PGNLinkData.NodeVisitState.NotVisited);
			}
		}
		rangeMin = 1;
		// Shows the first page: 30 games give 1-30, 120 give 1-50. With 0 games rangeMax is 0, and
		// setSelectedRange then takes an empty range.
		rangeMax = RANGE < totalData? RANGE: totalData;
		yield return null;
		setSelectedRange();
		setSelectionMark();
		PopupLayer.Instance.HideBusyCursor();
	}

	public void OnCourseQuestionListResponse(CoachCourseQuestionListResponse listResponse) {
		bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
		isLoadingCoachingData = true;
		loadButton.SetActive(false);
		// Sharing needs all three conditions: not online coaching, a file path starting with '0',
		// and userType above 1.
		shareButton.SetActive(!isOnlineCoaching && listResponse.file.path[0] == '0' && PlayerInfo.Instance.userType > 1);
		storedFile = listResponse.file;
		HeaderText = storedFile.nodeName;
		newQuestionButton.SetActive(!isOnlineCoaching);
		selectAllButton.SetActive(!isOnlineCoaching);
		StartCoroutine(LoadPGNGameList(listResponse));
	}

	private IEnumerator LoadPGNGameList(CoachCourseQuestionListResponse listResponse) {
		PopupLayer.Instance.ShowBusyCursor();
		yield return null;
		dataList.Clear();
		totalData = 0;
		if (listResponse.courseQuestionList != null) {
			int totalGames = listResponse.courseQuestionList.Count;
			for (int i = 0; i < totalGames; i++) {
				// Yields every 25 items rather than every item, since these come already parsed
				// from the response.
				if (i % 25 == 0) {
					yield return null;
				}
				PGNLinkData data = new PGNLinkData();
				data.SetData(listResponse.courseQuestionList[i]);
				data.IsSelected = true;
				if (data.HasData) {
					totalData++;
					dataList.Add(data);
					data.SetupMoves(PGNLinkData.LoadedDataTypeEnum.CourseQuestion, null, PGNLinkData.NodeVisitState.NotVisited);
				}
			}
		}
		rangeMin = 1;
		rangeMax = RANGE < totalData? RANGE: totalData;
		yield return null;
		setSelectedRange();
		setSelectionMark();
		PopupLayer.Instance.HideBusyCursor();
	}

	/// <summary>
	/// Does nothing while everything fits on one page. For 120 items the choices are "1 - 50", "51
	/// - 100" and "101 - 120", and the chosen label is split back on the same separator to set the
	/// range.
	/// </summary>
	public void OnRangeChangeClick() {
		if (RANGE < totalData) {
			AudioObject.Instance.PlayButtonClick();
			string separator = " - ";
			List<string> list = new List<string>();
			for (int i = 0; i < totalData; i += RANGE) {
				int max = i + RANGE;
				if (max > totalData) {
					max = totalData;
				}
				list.Add((i + 1) + separator + max);
			}
			RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
			popup.SetData("Select Range", rangeMin + separator + rangeMax, list, (selectedName, selectedIndex) => {
				string[] splitValue = selectedName.Split(new string[] { separator }, StringSplitOptions.None);
				rangeMin = int.Parse(splitValue[0]);
				rangeMax = int.Parse(splitValue[1]);
				setSelectedRange();
			});
			popup.showPopup();
		}
	}

	/// <summary>
	/// For range 51-100, count is 50 and GetRange(50, 50) is shown. setSelectionMark goes to the
	/// panel as a callback so per-item toggles update the mark, and loadButton.activeSelf tells the
	/// panel whether a local file is being shown.
	/// </summary>
	private void setSelectedRange() {
		rangeText.text = "Showing\n" + rangeMin + "-" + rangeMax + " of " + totalData;
		int count = rangeMax - rangeMin + 1;
		List<PGNLinkData> list = dataList.GetRange(rangeMin - 1, count);
		uploadedWarsList.SetUploadedGameData(list, setSelectionMark, loadButton.activeSelf, isLoadingCoachingData, onSingleQuestionAssignClick);
	}

	public void OnSelectAllClick() {
		AudioObject.Instance.PlayButtonClick();
		// A fully checked mark clears every item; a partial or empty mark selects every item. This
		// covers all of dataList, not only the visible page.
		bool selectAll = !rightMark.activeSelf;
		uploadedWarsList.SelectAll(selectAll);
		int totalCount = dataList.Count;
		for (int i = 0; i < totalCount; i++) {
			dataList[i].IsSelected = selectAll;
		}
		halfSelectionMark.SetActive(false);
		rightMark.SetActive(selectAll);
	}

	/// <summary>
	/// Stops scanning once both a selected and an unselected item are found. Mixed shows the half
	/// mark, all selected shows the tick, and none selected or an empty list shows neither.
	/// </summary>
	private void setSelectionMark() {
		bool isAnyChecked = false;
		bool isAnyUnchecked = false;
		int totalCount = dataList.Count;
		for (int i = 0; i < totalCount; i++) {
			if (isAnyChecked && isAnyUnchecked) {
				break;
			}
			if (!isAnyChecked && dataList[i].IsSelected) {
				isAnyChecked = true;
			} else if (!isAnyUnchecked && !dataList[i].IsSelected) {
				isAnyUnchecked = true;
			}
		}
		rightMark.SetActive(false);
		halfSelectionMark.SetActive(false);
		if (isAnyChecked && isAnyUnchecked) {
			halfSelectionMark.SetActive(true);
		} else if (isAnyChecked) {
			rightMark.SetActive(true);
		}
	}

	public void OnNewQuestionClick() {
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.OpenCourseQuestionCreator(storedFile);
	}

	/// <summary>
	/// Wraps the single item from the panel in a list so it uses the same assign flow as
	/// OnShareClick.
	/// </summary>
	private void onSingleQuestionAssignClick(object questionPrefab) {
		PGNLinkData pgnData = (PGNLinkData)questionPrefab;
		List<PGNLinkData> list = new List<PGNLinkData>();
		list.Add(pgnData);
		showAssignQuestionPopup(list);
	}

	public void OnShareClick() {
		AudioObject.Instance.PlayButtonClick();
		List<PGNLinkData> list = new List<PGNLinkData>();
		for (int i = 0; i < totalData; i++) {
			if (dataList[i].IsSelected) {
				list.Add(dataList[i]);
			}
		}
		showAssignQuestionPopup(list);
	}

	/// <summary>
	/// The list is kept so AssignUnassignResponse knows which items to update; the callbacks only
	/// record the chosen group IDs.
	/// </summary>
	private void showAssignQuestionPopup(List<PGNLinkData> courseQuestionList) {
		CourseAssignPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup>(PopupLayer.Instance.Layer2, true);
		assignQuestionList = courseQuestionList;
		popup.SetData(storedFile, courseQuestionList, (assignID) => {
			assignGroupID = (long)assignID;
		}, (unassignID) => {
			unassignGroupID = (long)unassignID;
		});
		popup.showPopup();
	}

	private long assignGroupID;
	private long unassignGroupID;
	private List<PGNLinkData> assignQuestionList = new List<PGNLinkData>();
	/// <summary>
	/// An assign ID takes precedence over an unassign ID. Both IDs reset whether or not the call
	/// succeeded, so a later response cannot reapply an old choice.
	/// </summary>
	public void AssignUnassignResponse(bool success) {
		if (success) {
			for (int course = 0; course < assignQuestionList.Count; course++) {
				if (assignGroupID > 0) {
					assignQuestionList[course].SharedGroups.Add(assignGroupID);
				} else if (unassignGroupID > 0) {
					assignQuestionList[course].SharedGroups.Remove(unassignGroupID);
				}
			}
			uploadedWarsList.RefreshListView(true);
		}
		assignGroupID = 0;
		unassignGroupID = 0;
	}

	public void OnSaveClick() {
		AudioObject.Instance.PlayButtonClick();
		if (dataList.Count <= 0) {
			InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
			popup.SetMessage("No Games Loaded", "Please load a PGN File.", "Okay");
			popup.showPopup();
		} else {
			int totalSelectedGames = getTotallySelectedPGNs();
			if (totalSelectedGames <= 0) {
				InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
				popup.SetMessage("No Games Selected", "Please Select one or more games to Save.", "Okay");
				popup.showPopup();
			} else {
				// A local file has no target yet, so the user's database structure is requested
				// and the save continues from there; a server list asks before replacing its
				// contents.
				if (storedFile == null) {
					BaseController.Instance.RequestMyDBStructure(MessageDataConstants.DBFileType.File);
				} else {
					ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
					if (totalSelectedGames <= 0) {
						confirmationPopup.SetMessage("Clear Data?", "You are about to clear all the data in the file. Do you want to continue?");
					} else {
						confirmationPopup.SetMessage("Replace Data?", "This will replace your existing data. Do you want to continue?");
					}
					confirmationPopup.SetCallback(() => {
						// append is false so the first batch replaces the file's existing
						// questions.
						StorePGNList(storedFile.fileID, false);
						confirmationPopup.hidePopup();
					}, confirmationPopup.hidePopup);
					confirmationPopup.showPopup();
				}
			}
		}
	}

	private int getTotallySelectedPGNs() {
		int totalSelectedGames = 0;
		int totalCount = dataList.Count;
		for (int i = 0; i < totalCount; i++) {
			if (dataList[i].IsSelected) {
				totalSelectedGames++;
			}
		}
		return totalSelectedGames;
	}

	public void StorePGNList(long fileID, bool append) {
		StartCoroutine(createPGNList(fileID, append));
	}

	/// <summary>
	/// Sends selected items two per request. Only the first request can be an update when append is
	/// false; every later one is an append. For 5 selected items the batches are 2, 2 and 1, and
	/// only the third sets isLastMessage. With nothing selected, no request is sent.
	/// </summary>
	private IEnumerator createPGNList(long fileID, bool append) {
		PopupLayer.Instance.ShowBusyCursor(0f, BusyCursorType.OverAllScreenNoFade);
		yield return null;
		int totalCount = dataList.Count;
		List<PGNLinkData> selectedDataList = new List<PGNLinkData>();
		for (int i = 0; i < totalCount; i++) {
			if (dataList[i].IsSelected) {
				selectedDataList.Add(dataList[i]);
			}
		}
		int totalSelectedPGNs = selectedDataList.Count;
		for (int i = 0; i < totalSelectedPGNs;) {
			List<CoachCourseQuestion> pgnList = new List<CoachCourseQuestion>();
			for (int j = 0; j < 2 && i < totalSelectedPGNs; j++, i++) {
				pgnList.Add(selectedDataList[i].GetCoachCourseQuestion());
			}
			yield return null;
			if (append) {
				AppendCourseQuestionRequest request = new AppendCourseQuestionRequest();
				request.fileID = fileID;
				request.courseQuestionList = pgnList;
				request.isLastMessage = i == totalSelectedPGNs;
				MessageHandler.Instance.SendMessage(request, false);
			} else {
				UpdateCourseQuestionListRequest request = new UpdateCourseQuestionListRequest();
				request.fileID = fileID;
				request.courseQuestionList = pgnList;
				request.isLastMessage = i == totalSelectedPGNs;
				MessageHandler.Instance.SendMessage(request, false);
			}
			append = true;
		}
		PopupLayer.Instance.HideBusyCursor(BusyCursorType.OverAllScreenNoFade);
	}

	/// <summary>
	/// Only server lists are cleared on hide; a local PGN load stays in dataList so CheckForData
	/// can reuse it next time the popup opens.
	/// </summary>
	public override void hidePopup() {
		base.hidePopup();
		if (storedFile != null) {
			ClearData();
		}
		storedFile = null;
	}

	public void ClearData() {
		dataList.Clear();
	}
}
