/*
 * Fills a tournament lobby header with the name, dates, rounds, time control, category picker and
 * a status area. The status area shows a countdown, a running-round label, a register button, or
 * result buttons once the tournament has ended. Awake blanks and hides everything. SetData must
 * then run before any click handler, because every handler reads the stored item. The category
 * choice and search text are kept here, while the lists they affect are refreshed through the two
 * callbacks given to SetData.
 */
using System;
using CommonLib;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfoView : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI tournamentName;
    [SerializeField]
    private TextMeshProUGUI startAndEndDate;
    [SerializeField]
    private TextMeshProUGUI playersJoined;
    [SerializeField]
    private TextMeshProUGUI roundsInfo;
    [SerializeField]
    private TextMeshProUGUI gameTime;
    [SerializeField]
    private TextMeshProUGUI runningRound;
    [SerializeField]
    private TextMeshProUGUI categoryText;
    [SerializeField]
    private Transform gameTimeHolder;
    [SerializeField]
    private Transform roundsHolder;
    [SerializeField]
    private Transform playersHolder;
    [SerializeField]
    private GameObject categoryHolder;
    [SerializeField]
    private CountDownTimer nextRoundStartsIn;
    [SerializeField]
    private GameObject youAreNotPartText;
    [SerializeField]
    private TextMeshProUGUI yourTableNumberText;
    [SerializeField]
    private GameObject registerButton;
    [SerializeField]
    private GameObject matchesButton;
    [SerializeField]
    private GameObject downloadGamesButton;
    [SerializeField]
    private GameObject downloadCertificateButton;
    [SerializeField]
    private InputField searchInput;
    [SerializeField]
    private GameObject downloadCurrRoundGamesButton;

    public TournamentCategory SelectedCategory { get; private set; }

    /// <summary>
    /// The category callback fires only for user-driven changes, where updateLists is true. The
    /// search callback fires on every OnSearch.
    /// </summary>
    private CommonUtils.GenericCallback categoryChangeCallback;
    private CommonUtils.GenericCallback searchCallback;

    private TournamentItem tournamentItem;
    /// <summary>
    /// Copied from isEnd in SetData. It selects the finished or live branch there, and decides
    /// whether SetCurrentCategory saves the choice.
    /// </summary>
    private bool isTournamentEnd;

    private void Awake()
    {
        tournamentName.text = "";
        startAndEndDate.text = "";
        playersJoined.text = "";
        roundsInfo.text = "";
        gameTime.text = "";
        categoryText.text = "";
        yourTableNumberText.text = "";
        gameTimeHolder.gameObject.SetActive(false);
        roundsHolder.gameObject.SetActive(false);
        playersHolder.gameObject.SetActive(false);
        categoryHolder.gameObject.SetActive(false);

        runningRound.gameObject.SetActive(false);
        nextRoundStartsIn.gameObject.SetActive(false);
        youAreNotPartText.SetActive(false);
        yourTableNumberText.gameObject.SetActive(false);
        registerButton.SetActive(false);
        matchesButton.SetActive(false);
        downloadGamesButton.SetActive(false);
        downloadCertificateButton.SetActive(false);
        downloadCurrRoundGamesButton.SetActive(false);

    }

    /// <summary>
    /// Every status element is first hidden or reset, and then only the fitting branch is switched
    /// on, so calling this again for an updated item leaves no earlier state visible.
    /// </summary>
    public void SetData(TournamentItem tournamentItem, bool isEnd, CommonUtils.GenericCallback categoryChangeCallback, CommonUtils.GenericCallback searchCallback)
    {
        isTournamentEnd = isEnd;

        this.categoryChangeCallback = categoryChangeCallback;
        this.searchCallback = searchCallback;

        this.tournamentItem = tournamentItem;
        tournamentName.text = tournamentItem.name;
        string start = Utilities.ConvertJavaDateToReadableDate(tournamentItem.startDate);
        string end = Utilities.ConvertJavaDateToReadableDate(tournamentItem.endDate);
        // A one-day tournament shows a single date; otherwise the two dates are joined with " - ".
        startAndEndDate.text = start + (start.Equals(end) ? "" : (" - " + end));
        // Live tournaments show progress such as "3 / 7"; finished ones show just the total, "7".
        roundsInfo.text = (isTournamentEnd ? "" : (tournamentItem.currentRound + " / ")) + tournamentItem.totalRounds;

        gameTime.text = Utilities.GetGameTimeDisplay(tournamentItem.template.duration, tournamentItem.template.incrementTime, tournamentItem.template.gameSubVariation, true);
        // With one category the picker stays hidden and the blocks sit at -200, 0 and 200. With
        // more, the picker is shown and the blocks shift to -255, -85 and 85 to make room.
        if (tournamentItem.categoryList.Count == 1)
        { //no category holder
            ViewUtils.SetXPos(gameTimeHolder, -200f);
            ViewUtils.SetXPos(roundsHolder, 0f);
            ViewUtils.SetXPos(playersHolder, 200f);
        }
        else
        {
            categoryHolder.gameObject.SetActive(true);
            ViewUtils.SetXPos(gameTimeHolder, -255f);
            ViewUtils.SetXPos(roundsHolder, -85f);
            ViewUtils.SetXPos(playersHolder, 85f);
        }
        gameTimeHolder.gameObject.SetActive(true);
        roundsHolder.gameObject.SetActive(true);
        playersHolder.gameObject.SetActive(true);
        registerButton.SetActive(false);
        matchesButton.SetActive(false);

        // Stops a countdown left from an earlier SetData call before deciding whether a new one is
        // needed.
        nextRoundStartsIn.KillTimer(false);
        runningRound.gameObject.SetActive(false);
        nextRoundStartsIn.gameObject.SetActive(false);
        youAreNotPartText.SetActive(false);
        yourTableNumberText.gameObject.SetActive(false);

        // Shown only while the tournament runs and the institution ID in GlobalData equals 1.
        downloadCurrRoundGamesButton.SetActive(!isEnd && GlobalData.Instance.CurrentInstitutionID == 1);
        if (!isTournamentEnd)
        {
            // Joined players, or anyone who can no longer register, get the round status; everyone
            // else gets the register button.
            if (tournamentItem.joined || !tournamentItem.canRegister)
            {
                // startsIn is fed to the timer as milliseconds, so more than one second left means
                // the round has not begun.
                if (tournamentItem.startsIn > 1000L)
                {
                    nextRoundStartsIn.gameObject.SetActive(true);
                    nextRoundStartsIn.Prefix = tournamentItem.currentRound > 0 ? ("Round " + tournamentItem.currentRound + " starts in ") : "Trial Round starts in ";
                    nextRoundStartsIn.ShowFullCountDown = false;
                    nextRoundStartsIn.CountdownTimeInMilli = tournamentItem.startsIn;
                    nextRoundStartsIn.StartCountdown();
                    // Gives y -260 for joined players and -240 for others, who also see the "not
                    // part" text.
                    ViewUtils.SetYPos(nextRoundStartsIn.transform, (tournamentItem.joined ? -110 : -90) - 150);
                    youAreNotPartText.SetActive(!tournamentItem.joined);
                }
                else
                {
                    runningRound.gameObject.SetActive(true);
                    runningRound.text = tournamentItem.currentRound > 0 ? ("Current Round : " + tournamentItem.currentRound) : "Trial Round";
                    youAreNotPartText.SetActive(!tournamentItem.joined);
                    yourTableNumberText.gameObject.SetActive(tournamentItem.joined);
                }
            }
            else
            {
                registerButton.SetActive(true);
            }
        }
        else
        {
            // Everyone can open the matches after the end, but only joined players can download
            // games and a certificate.
            downloadGamesButton.SetActive(tournamentItem.joined);
            downloadCertificateButton.SetActive(tournamentItem.joined);
            matchesButton.SetActive(true);
        }

    }

    /// <summary>
    /// A table number implies membership, so the "not part" text is hidden; for example, 12 shows
    /// "Your Table Number : 12".
    /// </summary>
    public int SetTableNumber
    {
        set
        {
            NotPartOfLeague = false;
            yourTableNumberText.text = "Your Table Number : " + value;
        }
    }

    public bool NotPartOfLeague
    {
        set
        {
            youAreNotPartText.SetActive(value);
            yourTableNumberText.gameObject.SetActive(!value);
        }
    }

    public void OnRegisterClick()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.OnTournamentRegisterClick(tournamentItem);
    }

    public void OnMatchesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestPairingList(tournamentItem.totalRounds, tournamentItem.tID);
    }

    public void OnDownloadGamesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, PlayerInfo.Instance.playerId);
    }

    public void OnDownloadCertificateClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.DownloadCertificate(tournamentItem);
    }

    /// <summary>
    /// Names keep categoryList order, so the index the popup returns maps straight back to the same
    /// entry.
    /// </summary>
    public void OnCategoryClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<string> categoryNames = new List<string>();
        int count = tournamentItem.categoryList.Count;
        for (int i = 0; i < count; i++)
        {
            categoryNames.Add(tournamentItem.categoryList[i].categoryName);
        }
        RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetData("Category", categoryText.text, categoryNames, (string selectedName, int selectedIndex) =>
        {
            SetCurrentCategory(tournamentItem.categoryList[selectedIndex].categoryID, true);
        });
        popup.showPopup();
    }

    /// <summary>
    /// Only the first category with a matching ID is applied; an unknown ID changes nothing and
    /// fires no callback.
    /// </summary>
    public void SetCurrentCategory(int categoryID, bool updateLists = false)
    {
        int count = tournamentItem.categoryList.Count;
        for (int i = 0; i < count; i++)
        {
            if (tournamentItem.categoryList[i].categoryID == categoryID)
            {
                if (!isTournamentEnd)
                {
                    // The key includes the tournament ID, so each live tournament remembers its
                    // own category.
                    LocalStorageUtils.storeLocally("TournamentCategory" + tournamentItem.tID, categoryID);
                }
                SelectedCategory = tournamentItem.categoryList[i];
                categoryText.text = SelectedCategory.categoryName;
                if (updateLists)
                {
                    if (categoryChangeCallback != null)
                    {
                        categoryChangeCallback.Invoke();
                    }
                }
                break;
            }
        }
    }

    public int CategoryPlayersCount
    {
        set
        {
            playersJoined.text = value + "";
        }
    }

    /// <summary>
    /// The argument is ignored; the current text stays readable through SearchString.
    /// </summary>
    public void OnSearch(string searchString)
    {
        if (searchCallback != null)
        {
            searchCallback.Invoke();
        }
    }

    public string SearchString
    {
        get
        {
            return searchInput.text;
        }
    }

    /// <summary>
    /// Passes the current round number as the second argument, where OnDownloadGamesClick passes
    /// the player ID.
    /// </summary>
    public void OnDownloadCurrRoundGamesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, tournamentItem.currentRound);
    }

}
