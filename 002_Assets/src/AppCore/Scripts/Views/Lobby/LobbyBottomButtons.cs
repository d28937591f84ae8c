/*
 * Keeps the lobby's puzzle and chat badges in step with their stored counts and sends the two
 * bottom buttons to LobbyController. Awake publishes the component through the static Instance so
 * other code can refresh a badge later. Start fills both badges once, and OnDestroy clears the
 * reference only while it still points here. Each update reads a count and passes it to showNotif.
 */
using UnityEngine;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

/// <summary>
/// Bottom buttons of the Lobby: Puzzles and Chats, with their notification counts.
/// </summary>
public class LobbyBottomButtons : MonoBehaviour
{
    [SerializeField]
    private GameObject puzzleNotifIcon;
    [SerializeField]
    private Text puzzleNotifText;
    [SerializeField]
    private GameObject chatNotifIcon;
    [SerializeField]
    private Text chatNotifText;

    /// <summary>
    /// Holds the last component that ran Awake, and becomes null once that one is destroyed.
    /// </summary>
    private static LobbyBottomButtons instance;

    public static LobbyBottomButtons Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        UpdatePuzzleNotif();
        UpdateChatNotif();
    }

    private void OnDestroy()
    {
        // Stops a later instance, which replaced this one in Awake, from being cleared when this
        // one is destroyed.
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Notifications

    /// <summary>
    /// Updates the count of the puzzle requests.
    /// </summary>
    public void UpdatePuzzleNotif()
    {
        showNotif(puzzleNotifIcon, puzzleNotifText, GameData.Instance.GetPuzzleRequestCount());
    }

    /// <summary>
    /// Updates the count of the unread chats.
    /// </summary>
    public void UpdateChatNotif()
    {
        showNotif(chatNotifIcon, chatNotifText, SQLConnection.Instance.GetUnreadChatCount(0));
    }

    private void showNotif(GameObject notifIcon, Text notifText, int count)
    {
        // A count of zero or less hides the badge and blanks its text; a count of 3 shows the icon
        // with "3".
        notifIcon.SetActive(count > 0);
        notifText.text = count > 0 ? "" + count : "";
    }

    #endregion Notifications

    #region Button Clicks

    public void OnPuzzleButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowPuzzlePopup(PuzzleListType.MyPuzzles, gameObject, 1);
    }

    public void OnChatButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.OnChatButtonClicked();
    }

    #endregion Button Clicks
}
