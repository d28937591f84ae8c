using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Table of a player's games of one game format in ProfileViewPopUp: won, lost and drawn with white and with black,
/// and the ratings; the first table holds the totals of all the formats.
/// </summary>
public class StatisticsTable : MonoBehaviour
{
    [SerializeField]
    private Text gameFormatText;
    [SerializeField]
    private Text ratingText;
    [SerializeField]
    private Text wonWhiteText, wonBlackText, wonTotalText;
    [SerializeField]
    private Text lostWhiteText, lostBlackText, lostTotalText;
    [SerializeField]
    private Text drawWhiteText, drawBlackText, drawTotalText;

    public void SetData(GameFormatStatistics statistics, string gameFormat)
    {
        gameFormatText.text = gameFormat;
        ratingText.text = "Current: " + statistics.currentRating + "  Highest: " + statistics.highestRating;
        WinRatioStatistics winRatio = statistics.winRatio;
        setCounts(winRatio.ww, winRatio.wb, winRatio.lw, winRatio.lb, winRatio.dw, winRatio.db);
    }

    public void SetTotalData(int ww, int wb, int lw, int lb, int dw, int db)
    {
        gameFormatText.text = "Total";
        ratingText.text = "";
        setCounts(ww, wb, lw, lb, dw, db);
    }

    private void setCounts(int ww, int wb, int lw, int lb, int dw, int db)
    {
        wonWhiteText.text = "" + ww;
        wonBlackText.text = "" + wb;
        wonTotalText.text = "" + (ww + wb);
        lostWhiteText.text = "" + lw;
        lostBlackText.text = "" + lb;
        lostTotalText.text = "" + (lw + lb);
        drawWhiteText.text = "" + dw;
        drawBlackText.text = "" + db;
        drawTotalText.text = "" + (dw + db);
    }
}
