using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class RankRow : MonoBehaviour {
	// listing the medals and bars for coloring the top 3 ranks
	[SerializeField]
	bool isMyRankDisplay;
	[SerializeField]
	GameObject goldMedal;
	[SerializeField]
	GameObject silverMedal;
	[SerializeField]
	GameObject bronzeMedal;
	[SerializeField]
	GameObject goldBar;
	[SerializeField]
	GameObject silverBar;
	[SerializeField]
	GameObject bronzeBar;

	// listing the row elemnts to set text
	[SerializeField]
	Text rankText;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text ratingText;
	[SerializeField]
	Text fideRatingText;
	// using the profile pic to set image
	[SerializeField]
	Image profilePic;

	// storing the player id so we can use it while clicking on viewprofile button
	long playerID;
	// storing the tournament id
	long tournamentID;

	/// <summary>
	/// Sets the row data.
	/// </summary>
	/// <param name="playerData">Player data.</param>
	/// <param name="format">Format.</param>
	/// <param name="isCurrentSeason">True if should use current season rating. False if should use almost rating</param>
	/// <param name="rank">Rank.</param>
	public void SetData(Messages.LobbyPlayer playerData, int format, bool isCurrentSeason, int rank) {
		// setting the object active
		gameObject.SetActive(true);
		// setting the view sibling of the offobject that it won't break the UI when we set rank
		transform.SetSiblingIndex(rank - 1);
		playerID = playerData.playerId;
		// enabling the medals underneath if rank 1,2,3
		if (rank < 4 && goldBar != null) {
			goldBar.SetActive(false);
			goldMedal.SetActive(false);
			silverBar.SetActive(false);
			silverMedal.SetActive(false);
			bronzeBar.SetActive(false);
			bronzeMedal.SetActive(false);

			if (rank == 1) {
				goldBar.SetActive(true);
				goldMedal.SetActive(true);
			} else if (rank == 2) {
				silverBar.SetActive(true);
				silverMedal.SetActive(true);
			} else {
				bronzeBar.SetActive(true);
				bronzeMedal.SetActive(true);
			}
		}
		// setting the texts  
		rankText.text = rank + ".";
		nameText.text = playerData.name;
		ratingText.text = "(" + (isCurrentSeason ? playerData.currentSeasonRatingList [format] : playerData.allTimeRatingList [format]) + ")";
		// setting the profile pic
		ImageHandler.Instance.DownloadProfilePic(playerData.playerId, playerData.fbId, playerData.profilePicType, profilePic);
	}

	/// <summary>
	/// Sets the row data.
	/// </summary>
	/// <param name="tournamentPlayer">Tournament player.</param>
	public void SetData(Messages.TournamentPlayer tournamentPlayer, long tournamentID) {
		// setting the object active
		gameObject.SetActive(true);
		// setting the view sibling of the offobject that it won't break the UI when we set rank
		transform.SetSiblingIndex(tournamentPlayer.currentStanding - 1);
		// storing the player id
		playerID = tournamentPlayer.playerId;
		this.tournamentID = tournamentID;
		// setting the texts
		rankText.text = tournamentPlayer.currentStanding + ".";
		nameText.text = tournamentPlayer.name;
		ratingText.text = "" + tournamentPlayer.points;
        if (tournamentPlayer.fideRating > 0) {
            fideRatingText.text = "(" + tournamentPlayer.fideRating + ")";
            nameText.transform.SetYPos(15);
        }
        else {
            fideRatingText.text = "";
            nameText.transform.SetYPos(0);
        }
		// setting the profile pic
		ImageHandler.Instance.DownloadProfilePic(tournamentPlayer.playerId, tournamentPlayer.fbId, tournamentPlayer.profilePicType, profilePic);
	}

	/// <summary>
	/// Raises the view profile event.
	/// </summary>
	public void OnViewProfile() {
		// playing sound when button is clicked
		AudioObject.Instance.PlayButtonClick();
		// sending the view profile request
		if (tournamentID > 0)
			BaseController.Instance.SendTournamentProfileRequest(playerID, tournamentID);
		else
			BaseController.Instance.SendViewProfileRequest(playerID);
	}

	/// <summary>
	/// Gets the name of the player.
	/// </summary>
	/// <value>The name of the player.</value>
	public string PlayerName { 
		get {
			return nameText.text;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="RankRow"/> has data.
	/// </summary>
	/// <value><c>true</c> if has data; otherwise, <c>false</c>.</value>
	public bool HasData { get {
			return nameText.text.Length > 0;
		}
	}

	/// <summary>
	/// Clears the data.
	/// </summary>
	public void ClearData() {
		gameObject.SetActive(false);
		nameText.text = "";
	}

}
