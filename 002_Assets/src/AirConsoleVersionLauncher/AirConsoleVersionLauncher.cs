using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using CommonLib;

//------------------------------------------------------------------------------------------
// PopUp class which handles the logic of creating a new war 
//------------------------------------------------------------------------------------------
public class CreateWarPopUp : BasePopup
{
    [SerializeField]
    Text playButtonText;

    [SerializeField]
    GameObject createWarListHolder;

    // Types of game in the front popup is to be shown
    WarTimeSelectionPrefab warTimeSelection;

    //to speed up the process of creating New Game
    private NewGameCreationRequest gameCreationRequest;

    //to speed up the process of creating New Game
    private BroadCastNewGameRequest broadcastGameRequest;

    private string currentGameTypeString = "";
    private string currentGameTimeString = "";
    private string currentVariationString = "";

    private bool isFreshOpen = true;

    BasePlayer preselectOpponent = null;

    private void Start()
    {
        gameCreationRequest = new NewGameCreationRequest();
        gameCreationRequest.gameTemplate = new GameTemplate();
        broadcastGameRequest = new BroadCastNewGameRequest();

        warTimeSelection = PrefabHandler.Instance.getNewPrefab<WarTimeSelectionPrefab>(createWarListHolder.transform);

        AvailableGameTypesResponse availableGamesResponse = SocketMessageParser.GetMessage<AvailableGameTypesResponse>(LocalStorageUtils.getStringValue("availableGameTypeData"));
        List<GameTypeData> availableGames = availableGamesResponse.availableGameTypeData;

        int totalGames = availableGames.Count;
        for (int i = 0; i < totalGames; ++i)
        {
            if (availableGames[i].gameType == (int)MessageDataConstants.GameType.OneVsTeam)
            {
                warTimeSelection.SetData (availableGames[i], availableGamesResponse.availableGameTime,
                    gameCreationRequest, broadcastGameRequest, changedTime, changedGameVariation, changedGameTypeString);
                break;
            }
        }
        
        warTimeSelection.ShowingView();
    }

    public void PreselectOpponent(BasePlayer preselectOpponent)
    {
        this.preselectOpponent = preselectOpponent;

        // To preselect the opponent and not trigger opponent selection popup if this popup is already open
        if (!isFreshOpen)
        {
            warTimeSelection.PreselectOpponent(this.preselectOpponent);
        }
    }

    protected override void onOpenComplete()
    {
        base.onOpenComplete();

        if (preselectOpponent != null)
        {
            if (isFreshOpen)
            {
                // To preselect the opponent and not trigger opponent selection popup if this popup is opened fresh
                warTimeSelection.PreselectOpponent(preselectOpponent);
            }
        }
        else
        {
            if (!PrefabHandler.Instance.HasInstantiatedPrefab<OpponentsSelectionPopup>())
            {    // Only if opponents selection popup is not open
                warTimeSelection.OpenOpponentsSelectionPopup();
            }
        }

        // Clear preselected opponent after e preselection on open complete
        this.preselectOpponent = null;

        isFreshOpen = false;
    }

    // This function is triggered from to create game type prefab once the value of time has chnaged
    private void changedTime(object selectedTimeString)
    {
        currentGameTimeString = ""+selectedTimeString;
        updatePlayButton();
    }

    // This function is triggered from to create game type prefab once the value of violation type has chnaged
    private void changedGameVariation(object variation)
    {
        currentVariationString = "" + variation;
        updatePlayButton();
    }

    // This function is triggered from to create game type prefab once the value of game type has chnaged
    private void changedGameTypeString()
    {
        switch ((MessageDataConstants.GameType)gameCreationRequest.gameTemplate.gameType)
        {
            case MessageDataConstants.GameType.OneVsOne:
                currentGameTypeString = "One vs One";
                break;
            case MessageDataConstants.GameType.OneVsTeam:
                currentGameTypeString = "One vs Team";
                break;
            case MessageDataConstants.GameType.TeamVsOne:
                currentGameTypeString = "Team vs One";
                break;
            case MessageDataConstants.GameType.TeamVsTeam:
                currentGameTypeString = "Team vs Team";
                break;
        }
        updatePlayButton();
    }

    // update the text on play button
    private void updatePlayButton()
    {
        HeaderText = "CREATE\n" + currentGameTypeString + " " + currentVariationString + " Variation\nof Time " + currentGameTimeString;
    }

    //On peressing the play button it sends a message to server with the rules and the details of the participants agains each other
    public void OnPlayButtonClicked()
	{
        AudioObject.Instance.PlayButtonClick();
        PopupLayer.Instance.ShowBusyCursor();

        if (broadcastGameRequest.groupIds.Count > 0 || gameCreationRequest.gameTemplate.computerLevel > 0)
        {
            //Games has already been broad cast using a prior withdraw
            makeGameCreationRequest();
        }
        else
        {
            // show only one selected opponent
            BasePlayer selectedOpponent = warTimeSelection.SelectedSingleOpponent;
            if (selectedOpponent != null)
            {
				ChatGroup chatGroup = SQLConnection.Instance.GetSingleUserChatGroup(selectedOpponent.playerId);
                if (chatGroup != null)
                {
                    // Only proceed to create a new game if chat group already exists
                    broadcastGameRequest.groupIds.Add(chatGroup.groupId);
                    makeGameCreationRequest();
                }
                else
                {
                    int instiutionId = 0;
					ChatGroup defaultGroup = SQLConnection.Instance.GetDefaultChatGroup();
					if (defaultGroup != null)
					{
						for (int i = 0, count = defaultGroup.membersList.Count; i < count; ++i)
						{
							if (defaultGroup.membersList[i].playerId == selectedOpponent.playerId)
							{
								instiutionId = GlobalData.Instance.CurrentInstitutionID;
								break;
							}
						}
					}

                    BaseController.Instance.InitiateSingleChat(selectedOpponent.playerId, instiutionId);
                }
            }
        }

		TrackingUtility.Instance.LogEvent("CreatedANewWar", "Lobby", "CreateWarPopup", "" + (MessageDataConstants.GameSubVariation)gameCreationRequest.gameTemplate.gameSubVariation, Utilities.GetTypeOfGame(gameCreationRequest.gameTemplate.gameType), (gameCreationRequest.gameTemplate.duration / 1000).ToString());
	}

    private void makeGameCreationRequest()
    {
		bool hasAcademyGroupSelected = false;
        if (broadcastGameRequest.groupIds != null && broadcastGameRequest.groupIds.Count > 0)
        {
            hasAcademyGroupSelected = SQLConnection.Instance.GetChatGroup(broadcastGameRequest.groupIds[0]).institutionId == GlobalData.Instance.CurrentInstitutionID;
            if (broadcastGameRequest.groupIds.Count > 1)
            {
                ChatGroup myChat = SQLConnection.Instance.GetChatGroup(broadcastGameRequest.groupIds[1]);
                hasAcademyGroupSelected = hasAcademyGroupSelected && myChat.institutionId == GlobalData.Instance.CurrentInstitutionID;
            }
        }

        if (hasAcademyGroupSelected)
        {
			gameCreationRequest.institutionId = GlobalData.Instance.CurrentInstitutionID;
        }
        else
        {
			gameCreationRequest.institutionId = 0;
        }

        MessageHandler.Instance.SendMessage(gameCreationRequest);
    }

    public void OnChatGroupCreate(ChatGroup newChatGroup)
    {
        PopupLayer.Instance.ShowBusyCursor();
        if (gameCreationRequest.gameTemplate.gameType == (int)MessageDataConstants.GameType.OneVsTeam)
        {
            broadcastGameRequest.groupIds[1] = newChatGroup.groupId;
        }
        else
        {
            broadcastGameRequest.groupIds.Clear();
            broadcastGameRequest.groupIds.Add(newChatGroup.groupId);
        }
        makeGameCreationRequest();
    }

    public void OnNewGameCreationResponse(NewGameCreationResponse response)
    {
        broadcastGameRequest.templateId = response.templateId;
        MessageHandler.Instance.SendMessage(broadcastGameRequest);
    }

    public List<Int64> GetSelectedGroupIDs
    {
        get { return broadcastGameRequest.groupIds; }
    }
}
