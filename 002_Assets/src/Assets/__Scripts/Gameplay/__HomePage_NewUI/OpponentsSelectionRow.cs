/*
 * Drives the two-sided "me versus opponent" row of a new-game screen: it keeps a group ID for each
 * side, a computer level and a single-opponent flag, and turns them into a game type, side icons
 * and labels. SetData must run first, because it stores the request objects that every later step
 * writes into. PreselectOpponent and the two panel clicks then change the side IDs and call
 * UpdateButtonView. That method clears the row, picks the game type, notifies the caller,
 * refreshes the broadcast group list and redraws both sides. The popups opened by the clicks
 * report their choice through close callbacks that feed back into this same path.
 */
using System;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsSelectionRow : MonoBehaviour
{

	[SerializeField] RectTransform background;

	[Header("Values")]
	[SerializeField] Image	oneVsOneIcon;
	[SerializeField] Image	oneVsTeamIcon;
	[SerializeField] Image	teamVsTeamIcon;

	[SerializeField] Text	leftText;
	[SerializeField] GameObject	myProfile;
	[SerializeField] Image	myProfilePic;
	[SerializeField] Image     randomMyTeamIcon;
    [SerializeField] Image     myAcademyIcon;

	[SerializeField] Text	rightText;
	[SerializeField] GameObject opponentProfile;
    [SerializeField] Image	    opponentProfilePic;
    [SerializeField] Image     randomOpponentIcon;
    [SerializeField] Image     opponentAcademyIcon;

	[SerializeField] Image	    computerIcon;
	[SerializeField] Image	    groupIcon;


	/// <summary>
	/// Set only when the opponent popup closes: a selected ID from -1 to -10 becomes level 1 to 10,
	/// and any other ID resets it to 0.
	/// </summary>
	int 						computerLevel;
    /// <summary>
    /// Starts true, so the opponent group is ignored when picking the game type until the opponent
    /// popup reports otherwise.
    /// </summary>
    bool isSingleOpponent = true;
	[Header("Data")]
	[SerializeField] Image leftPanelButton;
	[SerializeField] Image rightPanelButton;

	NewGameCreationRequest gameCreationRequest;

	/// <summary>
	/// Side choice in one number: a positive value is a chat group, 0 is the local player, and a
	/// negative value shows the random-team option.
	/// </summary>
	long			myGroupID;
	/// <summary>
	/// Uses the same encoding as myGroupID, except that 0 means selectedSinglePlayerOpponent, -1 to
	/// -10 mean a computer level and other negatives mean a random opponent.
	/// </summary>
	long			opponentGroupID;
	BroadCastNewGameRequest	broadcastGameRequest;

	BasePlayer selectedSinglePlayerOpponent;
	
	CommonUtils.GenericCallback	gameTypeChangeCallback;

	public void SetData(NewGameCreationRequest gameCreationRequest, BroadCastNewGameRequest broadCastNewGame, CommonUtils.GenericCallback gameTypeChangeCallback) {
		clearAll();
		this.gameCreationRequest = gameCreationRequest;
		this.broadcastGameRequest = broadCastNewGame;
		this.gameTypeChangeCallback = gameTypeChangeCallback;
		ChatGroup defaultGroup = SQLConnection.Instance.GetDefaultChatGroup();
		// Without a stored default chat group the opponent starts at -100, which is outside the
		// computer range and so shows as a random opponent.
		long defaultGroupId = defaultGroup != null ? defaultGroup.groupId : -100L;

		myGroupID = 0L;
		opponentGroupID = defaultGroupId;
		UpdateButtonView();
	}

	public void PreselectOpponent (BasePlayer preselectOpponent) {
		this.selectedSinglePlayerOpponent = preselectOpponent;
		// Setting the ID to 0 makes handleRightButton show this player's picture and name, so the
		// argument must not be null.
		this.opponentGroupID = 0L;
		UpdateButtonView();
	}

	public void ShowingView () {
		updateBroadcastMessage();		
	}

	/// <summary>
	/// Example: myGroupID 0 and opponentGroupID 57 with isSingleOpponent false give game type 3 (me
	/// against a team), while isSingleOpponent true turns the same IDs into type 1.
	/// </summary>
	private void UpdateButtonView () {
		clearAll();
		// A side counts as present only when its group ID is positive.
		bool myGroupAbsent = myGroupID <= 0 && myGroupID != 100;
		bool opponentAbsent = isSingleOpponent || (opponentGroupID <= 0 && opponentGroupID != 100);

		if (!myGroupAbsent && !opponentAbsent) {
			this.gameCreationRequest.gameTemplate.gameType = 2;
			teamVsTeamIcon.gameObject.SetActive(true);
			
		} else if (!myGroupAbsent && opponentAbsent) {
			this.gameCreationRequest.gameTemplate.gameType = 4;
			oneVsTeamIcon.gameObject.SetActive(true);
			// The shared one-versus-team icon is mirrored by the sign of its x scale: negative
			// here for type 4 and positive for type 3.
			Vector2 teamScale = oneVsTeamIcon.transform.localScale;
			teamScale.x = teamScale.x < 0 ? teamScale.x : -teamScale.x;
			oneVsTeamIcon.transform.localScale = teamScale;

		} else if (myGroupAbsent && opponentAbsent) {
			this.gameCreationRequest.gameTemplate.gameType = 1;
			oneVsOneIcon.gameObject.SetActive(true);

		} else {
			this.gameCreationRequest.gameTemplate.gameType = 3;
			oneVsTeamIcon.gameObject.SetActive(true);
			Vector2 teamScale = oneVsTeamIcon.transform.localScale;
			teamScale.x = teamScale.x > 0 ? teamScale.x : -teamScale.x;
			oneVsTeamIcon.transform.localScale = teamScale;
		}

		// The callback runs after gameType is written, so listeners see the new type, but before
		// the labels are redrawn.
		if (gameTypeChangeCallback != null) {
			gameTypeChangeCallback();
		}
		
		updateBroadcastMessage();
		handleLeftButton();
		handleRightButton();
	}

	public BasePlayer SelectedSingleOpponent {
		get {
			return selectedSinglePlayerOpponent;
		}
	}

	public int ComputerLevel {
		get {
			return computerLevel;
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch so groups that were removed do not linger, and sends only
	/// positive IDs; for example, myGroupID 0 and opponentGroupID 57 give just [57].
	/// </summary>
	private void updateBroadcastMessage() {
		this.broadcastGameRequest.groupIds.Clear();
		if (myGroupID > 0) {
			broadcastGameRequest.groupIds.Add(myGroupID);
		}
		if (opponentGroupID > 0) {
			broadcastGameRequest.groupIds.Add(opponentGroupID);
		}
		// Also copies computerLevel into the template, which is 0 when no computer opponent is
		// chosen.
		this.gameCreationRequest.gameTemplate.computerLevel = computerLevel;
	}

	private void handleRightButton () {
		if (opponentGroupID == 0L) {
			opponentProfile.SetActive(true);
			ImageHandler.Instance.DownloadProfilePic(selectedSinglePlayerOpponent.playerId, selectedSinglePlayerOpponent.fbId, selectedSinglePlayerOpponent.profilePicType, opponentProfilePic, false);
			rightText.text = selectedSinglePlayerOpponent.name;
		} else if (opponentGroupID > 0) {
            // The name comes from the stored chat group when there is one, otherwise from the
            // institution whose default group matches, and otherwise stays empty.
            ChatGroup chatGroup = SQLConnection.Instance.GetChatGroup(opponentGroupID);
            string groupName = "";
            if (chatGroup == null)
            {
                AllInstitutionResponse allInstitutionResponse = GlobalData.Instance.GetStoredSocketMessage<AllInstitutionResponse>();
                if (allInstitutionResponse != null)
                {
                    int length = allInstitutionResponse.institutionList.Count;
                    for (int i = 0; i < length; i++)
                    {
                        if (allInstitutionResponse.institutionList[i].defaultGroupId == opponentGroupID)
                        {
                            groupName = allInstitutionResponse.institutionList[i].institutionName;
                            break;
                        }
                    }
                }
            }
            else
            {
                groupName = chatGroup.groupName;
            }
			
			opponentProfile.SetActive(true);
			opponentProfilePic.sprite = CommonSprites.Instance.GroupProfilePic;
			rightText.text = groupName;
		} else {
			// Only negative IDs reach this branch; computerLevel was set from the same ID when the
			// popup closed.
			if (computerLevel > 0) {
				computerIcon.gameObject.SetActive(true);
				rightText.text = "Level - " + computerLevel;
			} else {
				randomOpponentIcon.gameObject.SetActive(true);
				rightText.text = "Random\nOpponent";
			}
		}
	}

	private void handleLeftButton () {
		if (myGroupID > 0) {
			ChatGroup group = SQLConnection.Instance.GetChatGroup(myGroupID);
			myProfile.SetActive(true);
			myProfilePic.sprite = CommonSprites.Instance.GroupProfilePic;
			leftText.text = group.groupName;
		} else if (myGroupID == 0L) {
			myProfile.gameObject.SetActive(true);
			ImageHandler.Instance.DownloadProfilePic(PlayerInfo.Instance.playerId, PlayerInfo.Instance.fbID, PlayerInfo.Instance.profileImageType, myProfilePic, false);
			leftText.text = PlayerInfo.Instance.name;
		} else {
			this.randomMyTeamIcon.gameObject.SetActive(true);
			this.leftText.text = "Random\nMy Team";
		}
	}

	/// <summary>
	/// Hides every icon, empties both labels and re-enables both panel buttons, so each redraw
	/// starts from one known state and only the branch chosen afterwards turns its parts back on.
	/// </summary>
	private void clearAll () {
		oneVsOneIcon.gameObject.SetActive(false);
		oneVsTeamIcon.gameObject.SetActive(false);
		teamVsTeamIcon.gameObject.SetActive(false);

		leftText.text = "";
		myProfile.SetActive(false);
        randomMyTeamIcon.gameObject.SetActive(false);
        myAcademyIcon.gameObject.SetActive(false);
        leftPanelButton.gameObject.SetActive(true);

        rightText.text = "";
        opponentProfile.SetActive(false);
        randomOpponentIcon.gameObject.SetActive(false);
        opponentAcademyIcon.gameObject.SetActive(false);
        computerIcon.gameObject.SetActive(false);
		groupIcon.gameObject.SetActive(false);
		rightPanelButton.gameObject.SetActive(true);
		background.offsetMin = new Vector2(0, -5);
    }

	public void OnLeftPanelClick () {
		if (leftPanelButton.gameObject.activeSelf) {
			AudioObject.Instance.PlayButtonClick();
			OpponentsSelectionPopup selectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsSelectionPopup>(PopupLayer.Instance.Layer2, true);
			selectionPopup.SetData(OpponentsSelectionPopup.OpponentType.MyTeam, myGroupID, isSingleOpponent);
			selectionPopup.PopupCloseCallback = delegate() {
				// The popup's choice overwrites the side ID and the single-player opponent before
				// the row is redrawn.
				myGroupID = selectionPopup.SelectedID;
                selectedSinglePlayerOpponent = selectionPopup.SelectedSinglePlayerOpponent;
                UpdateButtonView();
			};
			selectionPopup.OpenClosePoint = this.gameObject;
			selectionPopup.showPopup();
		}
	}

	public void OnRightPanelClick () {
        if (rightPanelButton.gameObject.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            OpponentsSelectionPopup selectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsSelectionPopup>(PopupLayer.Instance.Layer2, true);
            selectionPopup.SetData(OpponentsSelectionPopup.OpponentType.OpponentTeam, opponentGroupID, isSingleOpponent);
            selectionPopup.PopupCloseCallback = delegate ()
            {
                opponentGroupID = selectionPopup.SelectedID;
                this.isSingleOpponent = selectionPopup.IsSingleOpponent;
                // The level is reset first so a previous level does not survive a non-computer
                // choice; for example, SelectedID -3 gives level 3, while -100 leaves 0 and shows
                // a random opponent.
                this.computerLevel = 0;
                if (this.opponentGroupID < 0 && this.opponentGroupID >= -10)
                {
                    this.computerLevel = (int)(-this.opponentGroupID);
                }
                selectedSinglePlayerOpponent = selectionPopup.SelectedSinglePlayerOpponent;
                UpdateButtonView();
            };
            selectionPopup.OpenClosePoint = this.gameObject;
            selectionPopup.showPopup();
        }
    }
}
