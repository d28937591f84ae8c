/*
 * Drives the lobby's play buttons. At Start it shows the tournament button only when GlobalData
 * enables tournaments, and it fills the course, puzzle and war badges. Each badge count comes from
 * a different source: the course list popup, GameData's puzzle requests and SQLConnection's game
 * requests. The public Update methods let other code refresh one badge at a time. Each click plays
 * the button sound, then hands the action to LobbyController.
 */
using UnityEngine;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

/// <summary>
/// Play buttons of the Lobby: Courses, Puzzles and War Zone, with their notification counts, Create War, and Tournaments when enabled.
/// </summary>
public class PlayerButtons : MonoBehaviour
{
    [SerializeField]
    private GameObject courseNotifIcon;
    [SerializeField]
    private Text courseNotifText;
    [SerializeField]
    private GameObject puzzleNotifIcon;
    [SerializeField]
    private Text puzzleNotifText;
    [SerializeField]
    private GameObject warZoneNotifIcon;
    [SerializeField]
    private Text warZoneNotifText;
    [SerializeField]
    private GameObject tournamentButton;

    private void Start()
    {
        tournamentButton.SetActive(GlobalData.Instance.TournamentEnabled);
        UpdateCourseNotif();
        UpdatePuzzleNotif();
        UpdateWarZoneNotif();
    }

    #region Notifications

    /// <summary>
    /// Updates the count of the unsolved course questions.
    /// </summary>
    public void UpdateCourseNotif()
    {
        int count = 0;
        // The course count is known only while a CourseListPopup has been instantiated; otherwise
        // the count stays 0 and the badge is hidden.
        if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            count = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().UnsolvedQuestionsCount;
        }
        showNotif(courseNotifIcon, courseNotifText, count);
    }

    /// <summary>
    /// Updates the count of the puzzle requests.
    /// </summary>
    public void UpdatePuzzleNotif()
    {
        showNotif(puzzleNotifIcon, puzzleNotifText, GameData.Instance.GetPuzzleRequestCount());
    }

    /// <summary>
    /// Updates the count of the war requests.
    /// </summary>
    public void UpdateWarZoneNotif()
    {
        showNotif(warZoneNotifIcon, warZoneNotifText, SQLConnection.Instance.GetGameRequestCount());
    }

    private void showNotif(GameObject notifIcon, Text notifText, int count)
    {
        // A count above 0 shows the icon with the number; 0 or less hides it and blanks the text.
        notifIcon.SetActive(count > 0);
        notifText.text = count > 0 ? "" + count : "";
    }

    #endregion Notifications

    #region Button Clicks

    public void OnCourseButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The course button requests the folder structure from LobbyController rather than opening
        // a list directly.
        LobbyController.Instance.RequestMyDBStructure(DBFileType.Folder);
    }

    public void OnPuzzleButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowPuzzlePopup(PuzzleListType.MyPuzzles, gameObject, 1);
    }

    public void OnWarZoneButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowWarZonePopup(WarsListType.MyRunningWars, gameObject);
    }

    public void OnCreateWarButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowCreateWarPopup(gameObject);
    }

    public void OnTournamentButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.TournamentListRequest();
    }

    #endregion Button Clicks
}
