/*
 * Groups the time selection panel, the opponent row and the other-options panel used to set up a
 * new game, and writes each time choice into the shared NewGameCreationRequest. SetData hands that
 * request to the child panels and registers onTimeChange and onGameTypeChange as their callbacks.
 * When the opponent row changes the game type, the time panel is reloaded from the game type list
 * kept in local storage before the owner is notified. Each time change is copied into the
 * request's gameTemplate before durationChangeCallback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonLib;
using Messages;

public class WarTimeSelectionPrefab : MonoBehaviour
{
	[SerializeField] Transform scrollParent;
	[SerializeField] OtherOptionsPanel otherOptionsPanel;

	private GameTypeData gameTypeData;

	private const int TIME_HEADER_HEIGHT = 50;
	private const int GAP_BETWEEN_ITEMS = 15;

	TimeSelectionPanel timeSelectionPanel;
	OpponentsSelectionRow opponentsSelectionRow;

	private NewGameCreationRequest gameCreationRequest;
	private BroadCastNewGameRequest broadcastGameRequest;
    private CommonUtils.GenericCallback gameTypeChangeCallback;
	private CommonUtils.GenericCallbackWithData durationChangeCallback;

	private void Awake()
    {
		// Both children are moved to the first position under scrollParent; because the opponent
		// row is moved there last, it ends up above the time panel.
		timeSelectionPanel = PrefabHandler.Instance.getNewPrefab<TimeSelectionPanel>(scrollParent);
		timeSelectionPanel.transform.SetAsFirstSibling();

		opponentsSelectionRow = PrefabHandler.Instance.getNewPrefab<OpponentsSelectionRow>(scrollParent);
		opponentsSelectionRow.transform.SetAsFirstSibling();
	}

    public void SetData(GameTypeData data, List<GameTime> gameTimes, NewGameCreationRequest gameCreationRequest, BroadCastNewGameRequest broadCastNewGameRequest, CommonUtils.GenericCallbackWithData durationChangeCallback, CommonUtils.GenericCallbackWithData gameVariationChangeCallback, CommonUtils.GenericCallback gameTypeChangeCallback)
	{
		gameTypeData = data;
		this.gameCreationRequest = gameCreationRequest;
		this.broadcastGameRequest = broadCastNewGameRequest;
		// The broadcast request's group ids are reset to a new empty list on every SetData call.
		this.broadcastGameRequest.groupIds = new List<long>();
		this.gameTypeChangeCallback = gameTypeChangeCallback;
		this.durationChangeCallback = durationChangeCallback;

        timeSelectionPanel.SetData(gameTypeData, gameTimes, onTimeChange);
		otherOptionsPanel.SetData(gameTypeData.gameVariationList, this.gameCreationRequest, gameVariationChangeCallback);
		opponentsSelectionRow.SetData(this.gameCreationRequest, broadcastGameRequest, onGameTypeChange);
	}

    public void PreselectOpponent(BasePlayer preselectOpponent)
    {
		opponentsSelectionRow.PreselectOpponent(preselectOpponent);
	}

	public void OpenOpponentsSelectionPopup()
    {
		opponentsSelectionRow.OnRightPanelClick();
    }

    private void onGameTypeChange()
    {
		// The available game types are read back from the JSON stored under
		// "availableGameTypeData", not passed in by the caller.
		AvailableGameTypesResponse gameTypesListResponse = SocketMessageParser.GetMessage<AvailableGameTypesResponse>(LocalStorageUtils.getStringValue("availableGameTypeData"));
		List<GameTypeData> gameTypeDatList = gameTypesListResponse.availableGameTypeData;

		int gameTypeCount = gameTypeDatList.Count;
		for (int i = 0; i < gameTypeCount; i++)
		{
			// Finds the entry for the game type now set on the request. If none matches, the time
			// panel keeps its old data.
			if (this.gameCreationRequest.gameTemplate.gameType == gameTypeDatList[i].gameType)
			{
				timeSelectionPanel.SetData(gameTypeDatList[i], gameTypesListResponse.availableGameTime, onTimeChange);
				// SetData only rebuilds the lists, so ShowingView re-runs the selection to make
				// onTimeChange fire for the new type.
				timeSelectionPanel.ShowingView();
				break;
			}
		}

        // A computer level above zero marks the game as played against the computer for the
        // options panel.
        otherOptionsPanel.VsComputer = opponentsSelectionRow.ComputerLevel > 0;
        gameTypeChangeCallback?.Invoke();
    }

	public void ShowingView()
    {
		timeSelectionPanel.ShowingView();
		opponentsSelectionRow.ShowingView();
		otherOptionsPanel.ShowingView();
    }

	void onTimeChange(object timeValue)
	{
        // Reads the panel's properties, which its handlers set just before calling this callback.
        gameCreationRequest.gameTemplate.duration = timeSelectionPanel.SelectedDuration;
        gameCreationRequest.gameTemplate.incrementTime = timeSelectionPanel.SelectedIncrement;
        gameCreationRequest.gameTemplate.gameSubVariation = timeSelectionPanel.SelectedSubVariation;
        // Move time is considered only for sub-variation 5, the one the panel lists in days.
        gameCreationRequest.gameTemplate.isMoveTimeConsidered = timeSelectionPanel.SelectedSubVariation == 5;

        durationChangeCallback?.Invoke(timeValue);
    }

    public BasePlayer SelectedSingleOpponent
    {
        get
        {
            return opponentsSelectionRow.SelectedSingleOpponent;
        }
    }
}
