/*
 * Shows up to four player views spaced evenly across a popup as wide as the screen; the views are
 * built once in Awake and reused on every SetPlayers call.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;
using DG.Tweening;

/*
 * Popup to show players details
 */ 
public class TeamPlayersPopup : BasePopup {

	[SerializeField]
	GameObject playersHolder;

	List<PlayerViewGame> players = new List<PlayerViewGame>();

	override protected void Awake(){
		for (int i = 0; i < 4; ++i) {
			players.Add (PrefabHandler.Instance.getNewPrefab<PlayerViewGame> (playersHolder.transform));
		}
		// The width is set before base.Awake runs, and SetPlayers spaces the views by it.
		popupSize.x = GameConstants.TOTAL_SCREEN_WIDTH;
		base.Awake ();
	}

	public void SetPlayers(List<PlayerGame> playersData){
		int noOfPlayers = playersData.Count;
		// Each shown view gets an equal slice of the width and is centred in it, measured from the
		// popup's middle. With width 800 and 2 players, the slices are 400 and the views sit at
		// -200 and 200. Players past the fourth are not shown, and with no players all views are
		// hidden.
		float playerViewWidth = popupSize.x / noOfPlayers;
		float offset = popupSize.x * 0.5f;
		for(int i = 0; i < 4; ++i){
			PlayerViewGame player = players [i];
			if (i < noOfPlayers) {
				player.gameObject.SetActive (true);
				player.SetPlayerData (playersData [i], "", true, false);
				ViewUtils.SetXPos (player.transform, (playerViewWidth * (i + 1)) - offset - (playerViewWidth * 0.5f));
			} else {
				player.gameObject.SetActive (false);
			}
		}
	}

	/*
	 * Update opponent players volume
	 */ 
	public void UpdateAllPlayersVolume(float volume){
		foreach (PlayerViewGame player in players) {
			player.SetVolume (volume);
		}
	}

	public void SetPaddingTop(int paddingTop){
		// The requested top padding is reduced by half the popup height.
		setPadding (0, 0, (int)(paddingTop - popupSize.y * 0.50f), 0);
	}

	void OnDestroy(){
		players.Clear ();
	}
}
