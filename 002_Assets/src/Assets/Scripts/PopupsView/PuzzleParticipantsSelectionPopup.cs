/*
 * Builds a scrollable, multi-select list of rows where chat groups come first and then individual
 * players, and hands the selected rows to a caller-supplied callback when the puzzle is posted.
 * SetData picks the players, and refreshPlayers fills or reuses row objects. onRowSelection
 * toggles each row in selectedGroupList, and OnPostPuzzleClick rejects an empty selection or
 * passes that list on and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;
using Messages;

public class PuzzleParticipantsSelectionPopup : BasePopup
{
	[SerializeField] Transform groupHolder;

	List<GroupSelectionRow> groupsList = new List<GroupSelectionRow>();
	/// <summary>
	/// Holds the row components themselves, not their data, and this list is what the callback
	/// receives.
	/// </summary>
	List<GroupSelectionRow> selectedGroupList = new List<GroupSelectionRow>();
	CommonUtils.GenericCallbackWithData selectionCallback;

	public void SetData(CommonUtils.GenericCallbackWithData selectionCallback)
	{
		this.selectionCallback = selectionCallback;
		List<ChatGroup> groupList;

		groupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup,
														GlobalData.Instance.CurrentInstitutionID);

		List<BasePlayer> playerList = new List<BasePlayer>();

		// A positive institution ID takes players from the default chat group's members; otherwise
		// the player list comes from the stored user profiles.
		if (GlobalData.Instance.CurrentInstitutionID > 0)
		{
			//add the members of the teaching group as participants
			ChatGroup teachingGroup = SQLConnection.Instance.GetDefaultChatGroup();
			for (int i = 0, count = teachingGroup.membersList.Count; i < count; i++)
			{
				playerList.Add(teachingGroup.membersList[i]);
			}
		}
		else
		{
			playerList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true,
										true, false);
		}

		refreshPlayers(groupList, playerList);
	}

	void refreshPlayers(List<ChatGroup> groupDataList, List<BasePlayer> playerDataList)
	{
		int totalGroups = groupDataList.Count;
		int totalPlayers = playerDataList.Count;
		int totalData = totalGroups + totalPlayers;

		int existingCount = groupsList.Count;
		int i = 0;
		int dataIndex = 0;
		// Existing rows are reused first: indices below totalGroups get group i, and later indices
		// take players in order through dataIndex. With 2 groups, 3 players and 4 existing rows,
		// rows 0-1 get groups and rows 2-3 get players 0-1.
		for (; i < existingCount && i < totalData; i++)
		{
			if (i < totalGroups)
				groupsList[i].SetData(groupDataList[i], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX, false);
			else
				groupsList[i].SetData(playerDataList[dataIndex++], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX);
		}

		// Continuing that example, extras is 1, and the new row gets player 2 because dataIndex
		// carries on from the first loop.
		int extras = totalData - existingCount;
		if (extras > 0)
		{
			List<GroupSelectionRow> extraPrefabs = PrefabHandler.Instance.getPrefabList<GroupSelectionRow>(extras, groupHolder, true);
			i = existingCount;
			for (; i < totalData; i++)
			{
				GroupSelectionRow prefab = extraPrefabs[i - existingCount];
				// Passing false keeps the row's local layout values instead of preserving its
				// world position under the new parent.
				prefab.transform.SetParent(groupHolder, false);
				if (i < totalGroups)
					prefab.SetData(groupDataList[i], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX, false);
				else
					prefab.SetData(playerDataList[dataIndex++], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX);
				
				groupsList.Add(prefab);
			}
		}
		else
		{
			// When there are fewer entries than rows, the surplus rows are hidden rather than
			// destroyed, so a later refresh can reuse them.
			i = totalData;
			for (; i < existingCount; i++)
			{
				groupsList[i].gameObject.SetActive(false);
			}
		}
	}

	void onRowSelection(object selectedPlayer)
	{
		// The row passes itself as the callback argument, and membership in selectedGroupList
		// decides whether this click selects or unselects it.
		GroupSelectionRow selPlayerScript = (GroupSelectionRow)selectedPlayer;
		if (selectedGroupList.Contains(selPlayerScript))
		{
			selPlayerScript.UnselectGroup();
			selectedGroupList.Remove(selPlayerScript);
		}
		else
		{
			selPlayerScript.SelectGroup();
			selectedGroupList.Add(selPlayerScript);
		}
	}

	public void OnPostPuzzleClick()
	{
		AudioObject.Instance.PlayButtonClick();
		// With nothing selected, an error popup opens on the second layer and this popup stays
		// open.
		if (selectedGroupList.Count == 0)
		{
			InformationPopup popup = (InformationPopup)PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
			popup.SetMessage("Error", "Please select at least one group.", "Okay");
			popup.showPopup();
		}
		else
		{
			if (selectionCallback != null)
				selectionCallback(selectedGroupList);

			hidePopup();
		}
	}
}
