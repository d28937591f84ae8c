/*
 * Shows one puzzle participant with their score, or the "Puzzle Owner" label when no solve time is
 * recorded. Clicking the picture opens the score-details popup for solvers and falls back to the
 * base behaviour for the owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticipantView : BasePlayerView {
    private Messages.PuzzleRatingCalculation ratingCalculation;

    public void SetPlayerData(Messages.BaseSolvePlayer player, Messages.PuzzleRatingCalculation ratingCalculation) {
        this.ratingCalculation = ratingCalculation;
        string score = "Score : " + player.myScore;
        // A timeTaken of 0 or below marks the owner, so no score is shown.
        if(player.timeTaken <= 0) {
            score = "Puzzle Owner";
        }
        base.SetPlayerData(player, score, false, true);
    }

    public override void ProfilePicClicked() {
        if (playerData != null) {
            // Tells owner from solver by comparing the shown text with the owner label set in
            // SetPlayerData.
            if (!ratingChangeText.text.Equals("Puzzle Owner")) {
                AudioObject.Instance.PlayButtonClick();
                GameTableController.Instance.ShowPuzzleScoreDetailsPopup((Messages.BaseSolvePlayer)playerData, ratingCalculation);
            } else {
                base.ProfilePicClicked();
            }
        }
    }
}
