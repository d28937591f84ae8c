/*
 * Wraps a TeamSelectionPanel created by Initiate, which must run before any other call, and adds a
 * switch whose thumb position chooses between a single opponent and a team opponent. Selection
 * events from the inner panel go on to the caller, with their last flag replaced by the switch
 * state.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TeamOpponentSelectionPanel : MonoBehaviour
{

	[SerializeField] Image		switchThumb;
	[SerializeField] Transform		panelHolder;

	TeamSelectionPanel				teamSelectionPanel;
	TeamSelectionPanel.SelectionChangeCallback selectionCallback;
	
	public void Initiate () {
		teamSelectionPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder);
	}

    public void OnSwitchSelect() {
        AudioObject.Instance.PlayButtonClick();
        // Negating x flips the thumb between its two positions, and the sign of x is the only
        // stored switch state.
        Vector2 thumbPos = switchThumb.transform.localPosition;
        thumbPos.x = -thumbPos.x;
        switchThumb.transform.localPosition = thumbPos;
        // Refreshes the inner panel after the flip.
        teamSelectionPanel.ShowingView();
		}

	public void SetData (TeamSelectionPanel.PanelListType listType, TeamSelectionPanel.SelectionChangeCallback selectionCallback, long selectedGroupID) {
		this.selectionCallback = selectionCallback;

		teamSelectionPanel.SetData(listType, onOpponentSelection, selectedGroupID, null, "Coming Soon");
	}

	private void onOpponentSelection(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent) {
		if (selectionCallback != null) {
			// The inner panel's own single-opponent flag is dropped; a thumb on the positive side
			// reports a single opponent.
			selectionCallback(selectedGroup, isFromShowingView, isSinglePlayerGroup, switchThumb.transform.localPosition.x > 0);
		}
	}

	public void OnAllInstitutionResponse(AllInstitutionResponse allInstitution) {
		teamSelectionPanel.OnAllInstitutionsResponse(allInstitution);
	}

	public void ShowingView () {
		teamSelectionPanel.ShowingView();
	}
}
