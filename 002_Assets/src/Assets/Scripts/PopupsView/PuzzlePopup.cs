/*
 * Shows a two-tab popup of puzzle links. On Awake it builds a global/academy switch and two
 * PuzzleScrollPanel lists. Every incoming PuzzleLink is split into mine (status above 1 or owned
 * by the current player) or requests, and each part goes to its panel. Tab buttons slide the
 * chosen panel into view and mark its button; PreselectTheTab does this silently and then refills
 * both lists from GameData. OnPuzzleLink applies single updates, moving a link that now counts as
 * mine out of the requests panel, and the request badge is refreshed after every list change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;
using Messages;
using SQLite4Unity3d;

public class PuzzlePopup : BasePopup, AcademyGlobalSwitch.SwitchChanged
{
	[SerializeField] GameObject createPuzzleButton;
	[SerializeField] Transform switchHolder;
	[SerializeField] GameObject puzzleListHolder;
	[SerializeField] Button myPuzzlesButton;
	[SerializeField] Button puzzleRequestsButton;
	[SerializeField] Image myPuzzlesSelectedImage;
	[SerializeField] Image puzzleRequestsSelectedImage;
	[SerializeField] GameObject puzzleRequestsNotifIcon;
	[SerializeField] Text puzzleRequestsNotifText;
	PuzzleScrollPanel myPuzzleList;
	PuzzleScrollPanel puzzleRequestList;
	/// <summary>
	/// Holds both panel transforms so SlidePanels receives the full set along with the one to bring
	/// into view.
	/// </summary>
	List<Transform> panelList = new List<Transform>();
	MessageDataConstants.PuzzleListType currentTabType = MessageDataConstants.PuzzleListType.MyPuzzles;
	/// <summary>
	/// True only while PreselectTheTab runs; it suppresses the click sound and the slide animation
	/// in both Selected methods.
	/// </summary>
	bool isPreselecting;
	AcademyGlobalSwitch academyGlobalSwitch;

	protected override void Awake()
	{
		academyGlobalSwitch = PrefabHandler.Instance.getNewPrefab<AcademyGlobalSwitch>(switchHolder, true);
		// Registers this popup so the switch's toggles call AcademySelected, GlobalSelected or
		// BothSelected.
		academyGlobalSwitch.SetCallback(this);

		myPuzzleList = PrefabHandler.Instance.getNewPrefab<PuzzleScrollPanel>(puzzleListHolder.transform, true);
		puzzleRequestList = PrefabHandler.Instance.getNewPrefab<PuzzleScrollPanel>(puzzleListHolder.transform, true);

		myPuzzleList.SetPanelType(MessageDataConstants.PuzzleListType.MyPuzzles);
		puzzleRequestList.SetPanelType(MessageDataConstants.PuzzleListType.PuzzleRequests);

		panelList.Add(myPuzzleList.transform);
		panelList.Add(puzzleRequestList.transform);

		base.Awake();
	}

	/// <summary>
	/// Opens the popup on a given tab without sound or animation, then fills both lists from the
	/// cached GameData list.
	/// </summary>
	public void PreselectTheTab(MessageDataConstants.PuzzleListType tabType)
	{
		currentTabType = tabType;
		isPreselecting = true;
		switch(currentTabType)
		{
			case MessageDataConstants.PuzzleListType.MyPuzzles:
				SelectedMyPuzzles();
				break;

			case MessageDataConstants.PuzzleListType.PuzzleRequests:
				SelectedPuzzleRequests();
				break;			
		}
		isPreselecting = false;
		// Runs even when the requested tab was already selected, because the selection guard only
		// covers the tab change.
		ReceivedPuzzlesList(GameData.Instance.PuzzleLinkList);
	}

	public void SelectedMyPuzzles()
	{
		// The selected image doubles as the tab state: if it is already active, this tab is
		// showing and the call does nothing, so repeated clicks play no sound.
		if (!myPuzzlesSelectedImage.gameObject.activeSelf)
		{
			if (!isPreselecting)
			{
				AudioObject.Instance.PlayButtonClick();
			}
			clearAllSelection();
			currentTabType = MessageDataConstants.PuzzleListType.MyPuzzles;
			ViewUtils.SlidePanels(panelList, myPuzzleList.transform, !isPreselecting);
			myPuzzlesSelectedImage.gameObject.SetActive(true);
			// Moving the button to the end of its parent's children makes it draw on top of the
			// other tab button.
			myPuzzlesButton.transform.SetAsLastSibling();
		}
	}

	public void SelectedPuzzleRequests()
	{
		if (!puzzleRequestsSelectedImage.gameObject.activeSelf)
		{
			if (!isPreselecting)
			{
				AudioObject.Instance.PlayButtonClick();
			}
			clearAllSelection();
			currentTabType = MessageDataConstants.PuzzleListType.PuzzleRequests;
			ViewUtils.SlidePanels(panelList, puzzleRequestList.transform, !isPreselecting);
			puzzleRequestsSelectedImage.gameObject.SetActive(true);
			puzzleRequestsButton.transform.SetAsLastSibling();
		}
	}

	void clearAllSelection()
	{
		myPuzzlesSelectedImage.gameObject.SetActive(false);
		puzzleRequestsSelectedImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Splits a full list by isMyPuzzle and keeps the incoming order within each part. For example,
	/// links from another owner with status 0, 2 and 0 give one entry to mine and two to requests.
	/// </summary>
	public void ReceivedPuzzlesList(List<PuzzleLink> puzzleList)
	{
		List<PuzzleLink> puzzleLinkList1 = new List<PuzzleLink>();
		List<PuzzleLink> puzzleLinkList2 = new List<PuzzleLink>();

		for (int i = 0, count = puzzleList.Count; i < count; i++)
		{
			PuzzleLink puzzleLink = puzzleList[i];
			if (isMyPuzzle(puzzleLink))
				puzzleLinkList1.Add(puzzleLink);
			else
				puzzleLinkList2.Add(puzzleLink);
		}
		myPuzzleList.SetPuzzlesList(puzzleLinkList1);
		puzzleRequestList.SetPuzzlesList(puzzleLinkList2);
		UpdatePuzzleRequestNotifIcon();
	}

	/// <summary>
	/// Handles one changed link. If it now counts as mine, it is taken out of the requests panel
	/// and added or updated in mine; otherwise it is added or updated in requests only.
	/// </summary>
	public void OnPuzzleLink(PuzzleLink puzzleLink)
	{
		if (isMyPuzzle(puzzleLink))
		{
			puzzleRequestList.RemovePuzzle(puzzleLink);
			myPuzzleList.SetPuzzleLink(puzzleLink);
		}
		else
		{
			puzzleRequestList.SetPuzzleLink(puzzleLink);
		}
		UpdatePuzzleRequestNotifIcon();
	}

	/// <summary>
	/// A link counts as mine when its status is above 1 or the puzzle's owner is the current
	/// player; status 0 or 1 from another player is a request.
	/// </summary>
	bool isMyPuzzle (PuzzleLink puzzleLink)
	{
		if (puzzleLink.status > 1 || puzzleLink.puzzle.owner.playerId == PlayerInfo.Instance.playerId)
			return true;
		else
			return false;
	}

	public void OnCreatePuzzleClick()
	{
		AudioObject.Instance.PlayButtonClick();
		OpenClosePoint = null;

		//check if we have any friends for posting the stagewise-puzzle
		if (GlobalData.Instance.CurrentInstitutionID <= 0)
		{
			//  in this case the institution-id = 0, user count = 0 if the student has no global friends
			int count = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true).Count;
			// With no institution (ID 0 or below), creation needs at least one user profile from
			// the local database; with none, an information popup is shown instead of the create
			// screen.
			if (count <= 0)
			{
				InformationPopup popup = (InformationPopup)PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
				popup.SetMessage("No Friends", "You do not have any friends to share the puzzle with. Please make some friends by playing games and chatting with them.", "Okay");
				popup.showPopup();
			}
			else
			{
				BaseController.Instance.ShowCreatePuzzle();
			}
		}
		else
		{
			//we need not check for friends in the teaching group
			BaseController.Instance.ShowCreatePuzzle();
		}
	}

	public void UpdatePuzzleRequestNotifIcon()
	{
		// The badge shows the count from GameData, not the number of cells in the requests panel;
		// at 0 it is hidden and its text cleared.
		int count = GameData.Instance.GetPuzzleRequestCount();
		if (count > 0)
		{
			puzzleRequestsNotifIcon.SetActive(true);
			puzzleRequestsNotifText.text = "" + count;
		}
		else
		{
			puzzleRequestsNotifIcon.SetActive(false);
			puzzleRequestsNotifText.text = "";
		}
	}

	/// <summary>
	/// Each switch callback applies the same filter to both panels so they stay in step.
	/// </summary>
	public void AcademySelected()
	{
		myPuzzleList.ShowOnlyAcademyPuzzles();
		puzzleRequestList.ShowOnlyAcademyPuzzles();
	}

	public void GlobalSelected()
	{
		myPuzzleList.ShowOnlyGlobalPuzzles();
		puzzleRequestList.ShowOnlyGlobalPuzzles();
	}

	public void BothSelected()
	{
		myPuzzleList.ShowAllPuzzles();
		puzzleRequestList.ShowAllPuzzles();
	}

	protected override void popupClosed(BasePopup.CloseType closeType)
	{
		base.popupClosed(closeType);
		// Only these three close types are logged, with the close type's integer value sent as the
		// last field.
		if (closeType == BasePopup.CloseType.HomeButton || closeType == BasePopup.CloseType.BackKey || closeType == BasePopup.CloseType.OutsidePress)
		{
			TrackingUtility.Instance.LogEvent("ClosedPuzzlePopup", "Lobby",
												"PuzzlePopup", "", "", ""+(int)closeType);
		}
	}
}
