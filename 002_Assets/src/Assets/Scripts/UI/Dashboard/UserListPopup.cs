using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;

public class UserListPopup : BasePopup {

	[SerializeField]
	GameObject userListHolder;
	[SerializeField]
	Button membersButton;
	[SerializeField]
	Button coachesButton;
	[SerializeField]
	Image membersSelectedImage;
	[SerializeField]
	Image coachesSelectedImage;
	[SerializeField]
	Text addButtonText;
	[SerializeField]
	InputField searchInput;

	UsersScrollPanel membersList;
	UsersScrollPanel coachesList;
	List<Transform> panelList = new List<Transform>();

	MessageDataConstants.UserType currentTabType = MessageDataConstants.UserType.Student;
	bool isPreselecting;

	protected override void Awake() {
		membersList = PrefabHandler.Instance.getNewPrefab<UsersScrollPanel>(userListHolder.transform);
		coachesList = PrefabHandler.Instance.getNewPrefab<UsersScrollPanel>(userListHolder.transform);
		membersList.SetPanelType(MessageDataConstants.PuzzleListType.MyPuzzles);
		coachesList.SetPanelType(MessageDataConstants.PuzzleListType.PuzzleRequests);

		panelList.Add(membersList.transform);
		panelList.Add(coachesList.transform);

		base.Awake();
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="listResponse">List response.</param>
	public void SetData(PlayerListResponse listResponse) {
		// creating the players list
		List<BasicPlayerProfile> players = new List<BasicPlayerProfile>();
		// creating the coaches list
		List<BasicPlayerProfile> coaches = new List<BasicPlayerProfile>();
		for(int i = 0, length = listResponse.playerList.Count; i < length; i++) {
			if(listResponse.playerList[i].userType <= 1) {
				players.Add(listResponse.playerList[i]);
			} else {
				coaches.Add(listResponse.playerList[i]);
			}
		}
		// clearing the search input text
		searchInput.text = "";

		players.Sort(sortProfiles);
		coaches.Sort(sortProfiles);
		// sending it to the respective lists
		membersList.SetUsersList(players);
		coachesList.SetUsersList(coaches);
	}

	int sortProfiles(BasicPlayerProfile player1, BasicPlayerProfile player2) {
		return string.Compare(player1.name, player2.name, System.StringComparison.CurrentCultureIgnoreCase);
	}

	/// <summary>
	/// Updates the user info.
	/// </summary>
	/// <param name="profile">Profile.</param>
	public void UpdateUserInfo(BasicPlayerProfile profile) {
		if(profile.userType > 1) {
			coachesList.UpdateUserInfo(profile);
		} else {
			membersList.UpdateUserInfo(profile);
		}
	}

	/// <summary>
	/// Deletes the user.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	/// <param name="userType">User type.</param>
	public void DeleteUser(long userId, int userType) {
		if(userType > 1) {
			coachesList.RemoveUser(userId);
		} else {
			membersList.RemoveUser(userId);
		}
	}

	/// <summary>
	/// Preselects the tab.
	/// </summary>
	/// <param name="tabType">Tab type.</param>
	public void PreselectTheTab(MessageDataConstants.UserType tabType) {
		currentTabType = tabType;
		isPreselecting = true;

		switch(currentTabType) {
			case MessageDataConstants.UserType.Student:
				SelectedMembers();
				break;
			case MessageDataConstants.UserType.Coach:
			case MessageDataConstants.UserType.Admin:
				SelectedCoaches();
				break;
		}

		isPreselecting = false;
	}

	/// <summary>
	/// Raises the search event.
	/// </summary>
	/// <param name="searchString">Search string.</param>
	public void OnSearch(string searchString) {
		membersList.OnSearchUser(searchString);
		coachesList.OnSearchUser(searchString);
	}

	/// <summary>
	/// Raises the selected members event.
	/// </summary>
	public void SelectedMembers() {
		if(!membersSelectedImage.gameObject.activeSelf) {
			if(!isPreselecting)
				AudioObject.Instance.PlayButtonClick();
			clearAllSelection();

			currentTabType = MessageDataConstants.UserType.Student;
			addButtonText.text = "ADD";

			ViewUtils.SlidePanels(panelList, membersList.transform, !isPreselecting);

			membersSelectedImage.gameObject.SetActive(true);
			membersButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Raises the selected coaches event.
	/// </summary>
	public void SelectedCoaches() {
		if(!coachesSelectedImage.gameObject.activeSelf) {
			if(!isPreselecting)
				AudioObject.Instance.PlayButtonClick();
			clearAllSelection();
			currentTabType = MessageDataConstants.UserType.Coach;
			addButtonText.text = "ADD";

			ViewUtils.SlidePanels(panelList, coachesList.transform, !isPreselecting);

			coachesSelectedImage.gameObject.SetActive(true);
			coachesButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Raises the add users event.
	/// </summary>
	public void OnAddUsers() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		PrefabHandler.Instance.getSingleTonPrefabs<FetchUserDetailsPopup>(PopupLayer.Instance.Layer2).showPopup();
	}

	/// <summary>
	/// Clears all selection buttons.
	/// </summary>
	void clearAllSelection() {
		membersSelectedImage.gameObject.SetActive(false);
		coachesSelectedImage.gameObject.SetActive(false);
	}

}
