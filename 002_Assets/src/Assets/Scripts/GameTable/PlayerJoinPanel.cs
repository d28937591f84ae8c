/*
 * Shows one team's open join slots. SetData stores the game parameters, hides the panel once the
 * team is full, sizes four quadrant children and places a status marker. OnJoinClick sends an
 * accept request with those stored values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;

public class PlayerJoinPanel : MonoBehaviour {

	[SerializeField] private Transform topLeft = null, topRight = null, bottomLeft = null, bottomRight = null;
	[SerializeField] private Button joinButton = null;
	[SerializeField] private Text waitingText = null;
	[SerializeField] private Transform joinStatus = null;

	private long gameLinkId;
	private bool isTeamA;
	private int gameType, subVariation;
	private long duration;

	public void SetData(Vector2 size, int numberOfJoinedPlayers, int maxTeamPlayers, bool showJoinButton, bool isTeamA, long gameLinkId, int gameType, int subVariation, long duration) {
		gameObject.SetActive (numberOfJoinedPlayers<maxTeamPlayers);
		this.isTeamA = isTeamA;
		this.gameLinkId = gameLinkId;
		this.gameType = gameType;
		this.subVariation = subVariation;
		this.duration = duration;

		ViewUtils.SetSize (transform, size);
		Vector2 childSize = new Vector2 (size.x*0.5f, size.y*0.5f);
		ViewUtils.SetSize (topLeft, childSize);
		ViewUtils.SetSize (topRight, childSize);
		ViewUtils.SetSize (bottomLeft, childSize);
		ViewUtils.SetSize (bottomRight, childSize);

		// A quadrant stays visible while seats remain beyond it. With max 4 and 1 joined: topLeft
		// 1<1 is hidden, topRight 1<2 and bottomLeft 1<3 are shown. A max of 1 keeps all three
		// visible, and bottomRight is never toggled here.
		topLeft.gameObject.SetActive(maxTeamPlayers==1 || numberOfJoinedPlayers<maxTeamPlayers-3);
		topRight.gameObject.SetActive(maxTeamPlayers==1 || numberOfJoinedPlayers<maxTeamPlayers-2);
		bottomLeft.gameObject.SetActive(maxTeamPlayers==1 || numberOfJoinedPlayers<maxTeamPlayers-1);

		Vector2 pos = new Vector2();
		// The marker drops a quarter of the panel height once anyone has joined. After more than
		// two joins it also shifts right and shrinks to 0.7.
		pos.x = numberOfJoinedPlayers>2 ? childSize.x*0.5f : 0;
		pos.y = numberOfJoinedPlayers>0 ? childSize.y*-0.5f : 0;
		float scale = numberOfJoinedPlayers>2 ? 0.7f : 1f;

		ViewUtils.SetPosition (joinStatus.transform, pos);
		joinStatus.transform.localScale = new Vector3 (scale, scale);

		joinButton.gameObject.SetActive (showJoinButton);
		waitingText.gameObject.SetActive (!showJoinButton);
	}

	public void OnJoinClick () {
		// Ignores clicks while the waiting text is shown instead of the button.
		if (joinButton.gameObject.activeSelf) {
			AudioObject.Instance.PlayButtonClick ();
			BaseController.Instance.SendAcceptGameRequest (gameLinkId, isTeamA, gameType, subVariation, duration);
		}
	}
}
