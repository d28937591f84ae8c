/*
 * Fills one tournament winner row with the prize position, name, points, profile picture, an
 * optional shining trophy, and a chip, cash and trophy group laid out horizontally. SetData first
 * activates the row and may hide it again at the end if the search string does not match. It also
 * stores the player and tournament ids that OnViewProfile later uses to request the profile.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class TournamentWinnerRow : MonoBehaviour {

	[SerializeField]
	private Text prizePosition, cashPrize;

	[SerializeField]
	private Transform trophyHolder;

	[SerializeField]
	private Text playerName;

	[SerializeField]
	private Text pointsGained;

	[SerializeField]
	private Image profilePic;

	[SerializeField]
	private Image trophyPrize,chipIcon;

	/// <summary>
	/// Both ids are set by SetData; a playerID of zero or less makes OnViewProfile do nothing.
	/// </summary>
	private long playerID;
	private long tournamentID;

	public void SetData (PrizeItem prizeItem, TournamentItem tournamentItem, bool showTrophy, string searchString) {
		gameObject.SetActive (true);
		TournamentPlayer player = prizeItem.player;
		playerID = player.playerId;
		tournamentID = tournamentItem.tID;
		float chipIconWidth = 0;
		float trophyPrizeWidth = 0;
		// With no cash prize, chipIconWidth stays 0, so the chip takes no room in the layout
		// below.
		if (prizeItem.cashPrize > 0) {
			chipIcon.gameObject.SetActive (true);
			chipIconWidth = chipIcon.rectTransform.rect.width;
			// The " + " suffix joins the cash amount to the trophy icon shown after it.
			cashPrize.text = Utilities.GetRupeeDisplay (prizeItem.cashPrize, false) + (prizeItem.trophy ? " + " : "");
		} else {
			chipIcon.gameObject.SetActive (false);
			cashPrize.text = "";
		}
		prizePosition.text = "" + prizeItem.position;
		playerName.text = player.name;
		pointsGained.text = "Points : " + player.points + " / " + tournamentItem.totalRounds;
		//load profile pic
		ImageHandler.Instance.DownloadProfilePic (player.playerId, player.fbId, player.profilePicType, profilePic, true, true);

		if (showTrophy) {
			PrefabHandler.Instance.getNewPrefab<ShiningTrophy> (trophyHolder, true);
		}

		if (prizeItem.trophy) {
			// Unlike the chip width, the trophy width includes its x scale.
			trophyPrizeWidth = trophyPrize.rectTransform.rect.width * trophyPrize.transform.localScale.x;
			trophyPrize.gameObject.SetActive (true);
		} else {
			trophyPrize.gameObject.SetActive (false);
		}

		int iconPadding = 10;
		// Rows below third place are laid out right to left from x = 0: trophy, then cash, then
		// chip. Example: a trophy 40 wide and cash 60 wide put the trophy at -20 and the cash at
		// -70, and the running total reaches -110 before the chip.
		if (prizeItem.position > 3) {
			//set x pos
			float totalWidth = 0;
			ViewUtils.SetXPos (trophyPrize.transform, totalWidth - trophyPrizeWidth * 0.5f);
			totalWidth -= trophyPrizeWidth;

			ViewUtils.SetXPos (cashPrize.transform, totalWidth - cashPrize.preferredWidth * 0.5f);
			totalWidth -= cashPrize.preferredWidth + iconPadding;


			ViewUtils.SetXPos (chipIcon.transform, totalWidth - chipIconWidth * 0.5f);
		} else {
			// The top three are laid out left to right from the left edge of the chip's parent. A
			// parent 300 wide starts at -150.
			float totalWidth = -((RectTransform)chipIcon.transform.parent.transform).sizeDelta.x *0.5f;
			ViewUtils.SetXPos (chipIcon.transform, totalWidth + chipIconWidth*0.5f);
			totalWidth += chipIconWidth + iconPadding;

			ViewUtils.SetXPos (cashPrize.transform, totalWidth + cashPrize.preferredWidth*0.5f);
			totalWidth += cashPrize.preferredWidth;

			ViewUtils.SetXPos (trophyPrize.transform, totalWidth + trophyPrizeWidth*0.5f);
		}
		//filter results
		if (!player.points.ToString ().Contains (searchString)) {
			if (!(player.currentStanding.ToString ().Contains (searchString) || player.name.Contains(searchString))) {
				gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Bound to a UI action; it sends the request only when SetData has stored a positive player
	/// id.
	/// </summary>
	public void OnViewProfile(){
		if (playerID > 0) {
			AudioObject.Instance.PlayButtonClick ();
			BaseController.Instance.SendTournamentProfileRequest (playerID, tournamentID);
		}
	}
}
