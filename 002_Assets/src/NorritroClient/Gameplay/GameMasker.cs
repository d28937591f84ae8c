/*
 * Holds a lobby-return button: a click switches to the lobby scene, and HideBackToLobby
 * deactivates the button.
 */
using UnityEngine;
using UnityEngine.UI;
using static Scene0Controller;

public class GameMasker : MonoBehaviour {
	[SerializeField] private Button backToLobbyButton;

	public void HideBackToLobby () {
		backToLobbyButton.gameObject.SetActive(false);
	}

	public void OnBackToLobbyClicked () {
		SwitchScene((short)GlobalData.Scenes.SCENE_INDEX_LOBBY);
	}
}
