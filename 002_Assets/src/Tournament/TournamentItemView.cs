/*
 * Fills one tournament list row with name, dates, counts, time control and prize, and sets up a
 * single action button whose label follows the tournament's state. SetData must run before a
 * click, since OnTournamentItemClick sends the stored item's ID to open that tournament's lobby.
 */
using CommonLib;
using Messages;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentItemView : MonoBehaviour
{
    [SerializeField]
    private Text tournamentName;
    [SerializeField]
    private Text startAndEndDate;
    [SerializeField]
    private Text playersJoined;
    [SerializeField]
    private Text roundsInfo;
    [SerializeField]
    private Text gameTime;
    [SerializeField]
    private Text totalCashPrize;
    [SerializeField]
    private GameObject button;
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private CountDownTimer buttonCountDown;
    [SerializeField]
    private Image chipImage;

    /// <summary>
    /// A one-line label sits at y 2.5 in size 35; the two-line "starts in" label above the
    /// countdown moves up to y 20 in size 30.
    /// </summary>
    private const float SINGLE_TEXT_Y = 2.5f;
    private const float DOUBLE_TEXT_Y = 20f;
    private const int SINGLE_TEXT_SIZE = 35;
    private const int DOUBLE_TEXT_SIZE = 30;

    private TournamentItem tournamentItem;

    public void SetData(TournamentItem tournamentItem)
    {
        this.tournamentItem = tournamentItem;

        tournamentName.text = tournamentItem.name;
        string start = Utilities.ConvertJavaDateToReadableDate(tournamentItem.startDate);
        string end = Utilities.ConvertJavaDateToReadableDate(tournamentItem.endDate);
        startAndEndDate.text = start + (start.Equals(end) ? "" : (" - " + end));
        playersJoined.text = tournamentItem.regCount + "";
        roundsInfo.text = tournamentItem.currentRound + " / " + tournamentItem.totalRounds;

        gameTime.text = Utilities.GetGameTimeDisplay(tournamentItem.template.duration, tournamentItem.template.incrementTime, tournamentItem.template.gameSubVariation, true);
        totalCashPrize.text = Utilities.GetRupeeDisplay(tournamentItem.totalCashPrize);
        // Centres the chip and prize text as one group. For example, with a chip 40 wide and a
        // prize 100 wide, the total is 150, the chip x is (40 - 150) / 2 = -55, and the prize x is
        // -55 + 20 + 10 + 50 = 25, so the group spans -75 to 75.
        int padding = 10;
        float chipWidth = chipImage.rectTransform.rect.width;
        float tempWidth = chipWidth + padding + totalCashPrize.preferredWidth;
        ViewUtils.SetXPos(chipImage.transform, (chipWidth - tempWidth) * 0.5f);
        ViewUtils.SetXPos(totalCashPrize.transform, chipImage.transform.localPosition.x + chipWidth * 0.5f + padding + totalCashPrize.preferredWidth * 0.5f);
        button.SetActive(false);
        buttonCountDown.gameObject.SetActive(false);
        // Resets to the one-line layout first, because only the countdown branch changes it and a
        // reused row would otherwise keep the two-line settings.
        buttonText.fontSize = SINGLE_TEXT_SIZE;
        ViewUtils.SetYPos(buttonText.transform, SINGLE_TEXT_Y);

        // Completion takes priority. Otherwise, more than one second to go shows a countdown, and
        // anything less shows "My Status" for joined players or "Watch" for others.
        if (tournamentItem.isCompleted)
        {
            button.SetActive(true);
            buttonText.text = "Check Results";
        }
        else if (tournamentItem.startsIn > 1000L)
        {
            button.SetActive(true);
            if (tournamentItem.currentRound > 0)
            {
                buttonText.text = "Round " + tournamentItem.currentRound + " starts in";
            }
            else
            {
                buttonText.text = "Trial Round starts in";
            }
            buttonText.fontSize = DOUBLE_TEXT_SIZE;
            ViewUtils.SetYPos(buttonText.transform, DOUBLE_TEXT_Y);
            buttonCountDown.gameObject.SetActive(true);
            buttonCountDown.ShowFullCountDown = false;
            buttonCountDown.CountdownTimeInMilli = tournamentItem.startsIn;
            buttonCountDown.StartCountdown();
        }
        else
        {
            button.SetActive(true);
            buttonText.text = tournamentItem.joined ? "My Status" : "Watch";
        }
        gameObject.SetActive(true);
    }

    public void OnTournamentItemClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendTournamentLobbyRequest(tournamentItem.tID);
    }

}
