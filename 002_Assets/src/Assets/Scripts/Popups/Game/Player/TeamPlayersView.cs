/*
 * Places a team ribbon near the top background and, on request, opens the team players popup
 * filled with the stored player list. SetTeamPlayers must be called before ShowTeamPlayers, since
 * the popup reads the list's Count.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;
using DG.Tweening;

/*
 * Class to show players details
 */ 
public class TeamPlayersView : MonoBehaviour {
	[SerializeField]
	UnityEngine.UI.Text teamNameText;

	List<PlayerGame > players;
	public string TeamName{ set{ teamNameText.text = value;} }

	void Start(){
		RectTransform parentRect = GameTableController.Instance.TopBG;
		// The offset is half of TopBG's width, or half its height in landscape; subtracting half
		// this view's width pulls the view back from that point.
		float xOffset = parentRect.sizeDelta.x * 0.50f;
		if (GlobalData.Instance.IsLandscape) {
			xOffset = parentRect.sizeDelta.y * 0.50f;
		}
		ViewUtils.SetXPos (transform, parentRect.localPosition.x + xOffset - ((RectTransform)transform).sizeDelta.x * 0.50f);
	}

	public void SetTeamPlayers(List<PlayerGame > players){
		this.players = players;
	}

	/*
	 * Update opponent players volume
	 */ 
	public void UpdateAllPlayersVolume(float volume){
		// Forwards the volume only when the popup is already open, so no popup is created just to
		// set it.
		if (PrefabHandler.Instance.IsOpen <TeamPlayersPopup> ())
			PrefabHandler.Instance.getSingleTonPrefabs <TeamPlayersPopup> (null, true).UpdateAllPlayersVolume (volume);
	}

	/**
	 * Creates Team players popup, its a fixed ribbon are that shows 2/4 players
	 */
	public void ShowTeamPlayers(){
		AudioObject.Instance.PlayButtonClick ();
		TeamPlayersPopup teamPlayersPopup = PrefabHandler.Instance.getSingleTonPrefabs <TeamPlayersPopup>(PopupLayer.Instance.Layer1, true);
		teamPlayersPopup.SetPlayers (players);
		// The top padding is the distance from TOP_END down to this view's position.
		teamPlayersPopup.SetPaddingTop ((int)(GameConstants.TOP_END - transform.localPosition.y));
		teamPlayersPopup.SlidePopup (2);
		teamPlayersPopup.showPopup ();
	}
}
