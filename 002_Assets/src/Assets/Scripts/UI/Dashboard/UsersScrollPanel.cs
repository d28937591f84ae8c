/*
 * Keeps a scroll list of user rows that mirrors a list of profiles, reusing existing row objects
 * and filtering them by a remembered search string. Each change to the list reapplies the search
 * or the empty check, so the hidden rows and the empty message stay consistent.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll list of users of the UserListPopup: the members (MyPuzzles panel type) or the coaches (PuzzleRequests).
/// </summary>
public class UsersScrollPanel : MonoBehaviour {
	[SerializeField]
	GameObject listHolder;
	[SerializeField]
	Text emptyMessage;

	List<UserLinkPrefab> userList = new List<UserLinkPrefab>();
	/// <summary>
	/// Holds the last search text. It is reapplied after SetUsersList and UpdateUserInfo, so new
	/// rows follow the current filter.
	/// </summary>
	string searchString = "";

	public void SetPanelType(MessageDataConstants.PuzzleListType panelType) {
		switch(panelType) {
			case MessageDataConstants.PuzzleListType.MyPuzzles:
				emptyMessage.text = "No Members";
				break;
			case MessageDataConstants.PuzzleListType.PuzzleRequests:
				emptyMessage.text = "No Coaches";
				break;
		}
	}

	public void SetUsersList(List<BasicPlayerProfile> profiles) {
		// removing the users over the new count
		for(int i = userList.Count - 1; i >= profiles.Count; i--) {
			Destroy(userList[i].gameObject);
			userList.RemoveAt(i);
		}
		int existingCount = userList.Count;
		for(int i = 0, count = profiles.Count; i < count; i++) {
			if(i >= existingCount) {
				userList.Add(PrefabHandler.Instance.getNewPrefab<UserLinkPrefab>(listHolder.transform));
			}
			userList[i].SetData(profiles[i]);
		}
		OnSearchUser(searchString);
	}

	/// <summary>
	/// Updates the user, or adds it when it is new.
	/// </summary>
	public void UpdateUserInfo(BasicPlayerProfile profile) {
		for(int i = 0, count = userList.Count; i < count; i++) {
			// A match needs the row to be active as well as the id to agree. When no row matches,
			// a new row is appended and the filter is reapplied.
			if(userList[i].gameObject.activeSelf && userList[i].PlayerID == profile.playerId) {
				userList[i].SetData(profile);
				return;
			}
		}
		UserLinkPrefab newUser = PrefabHandler.Instance.getNewPrefab<UserLinkPrefab>(listHolder.transform);
		newUser.SetData(profile);
		userList.Add(newUser);
		OnSearchUser(searchString);
	}

	public void RemoveUser(long userId) {
		for(int i = 0, count = userList.Count; i < count; i++) {
			// Only the first row with this id is removed.
			if(userList[i].PlayerID == userId) {
				Destroy(userList[i].gameObject);
				userList.RemoveAt(i);
				break;
			}
		}
		displayEmptyMessage();
	}

	/// <summary>
	/// Shows only the users whose name contains the search string.
	/// </summary>
	public void OnSearchUser(string searchString) {
		this.searchString = searchString;
		string search = searchString.ToLower();
		for(int i = 0, count = userList.Count; i < count; i++) {
			// Rows without a profile (PlayerID 0) stay hidden. The match ignores case, so "ann"
			// shows "Joanna".
			userList[i].gameObject.SetActive(userList[i].PlayerID > 0 && userList[i].Name.ToLower().Contains(search));
		}
		displayEmptyMessage();
	}

	/// <summary>
	/// The empty message shows when no row is active, which includes an empty list.
	/// </summary>
	void displayEmptyMessage() {
		bool isEmpty = true;
		for(int i = 0, count = userList.Count; i < count; i++) {
			if(userList[i].gameObject.activeSelf) {
				isEmpty = false;
				break;
			}
		}
		emptyMessage.gameObject.SetActive(isEmpty);
	}
}
