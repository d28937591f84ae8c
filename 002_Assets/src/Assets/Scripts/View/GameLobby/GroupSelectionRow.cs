/*
 * Drives one selectable row in a list of chat groups or players. Each SetData overload first calls
 * ClearAll so a reused row carries nothing over, then fills the name and picture; handlePositions
 * shifts the picture and names for the chosen indicator mode. A click passes the row itself to the
 * stored callback, and SelectGroup/UnselectGroup swap between the normal and highlighted name
 * texts. ShowMe and ShrinkMe animate the scale with DOTween, and OnSearchPlayer filters player
 * rows by name.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class GroupSelectionRow : MonoBehaviour
{
    [SerializeField]
    private GameObject selectedBG;
    [SerializeField]
    private GameObject academyIcon;
    [SerializeField]
    private GameObject globalIcon;
    [SerializeField]
    private Image displayPic;
    [SerializeField]
    private Text groupName, selectedGroupName;

    [SerializeField]
    private RectTransform displayPicHolder;
    [SerializeField]
    private GameObject computerIcon;
    [SerializeField]
    private GameObject profilePicMasker;

    [SerializeField]
    private GameObject checkbox, rightMark;
    [SerializeField]
    private GameObject onlineIcon, onlineGlow;

    /// <summary>
    /// Chooses which left-hand indicator appears and how far the picture and names shift to make
    /// room for it.
    /// </summary>
    public enum OnlineCheckboxDisplay
    {
        NONE,
        CHECKBOX,
        ONLINE
    }

    /// <summary>
    /// SetData fills only one of ChatGroup and Player, after ClearAll has set both to null.
    /// </summary>
    public ChatGroup ChatGroup { get; private set; }

    public BasePlayer Player { get; private set; }

    /// <summary>
    /// Called with this row on click; it is null after ClearAll, and then a click only plays the
    /// sound.
    /// </summary>
    private CommonUtils.GenericCallbackWithData selectCallback;

    public void SetData(ChatGroup chatGroup, CommonUtils.GenericCallbackWithData selectionCallback, OnlineCheckboxDisplay display = OnlineCheckboxDisplay.NONE, bool selectByDefault = false)
    {
        ClearAll();
        ChatGroup = chatGroup;
        selectCallback = selectionCallback;
        handlePositions(display);
        academyIcon.SetActive(false);
        globalIcon.SetActive(false);
        groupName.text = chatGroup.groupName;
        selectedGroupName.text = chatGroup.groupName;
        computerIcon.SetActive(false);
        profilePicMasker.SetActive(false);
        // Groups whose name contains "Level" get the computer icon instead of a picture.
        // Single-user groups load the first member's profile picture, and other groups use the
        // shared group image.
        if (ChatGroup.groupName.Contains("Level"))
        {
            computerIcon.SetActive(true);
        }
        else
        {
            profilePicMasker.SetActive(true);
            if (ChatGroup.isSingleUser)
            {
                if (chatGroup.membersList != null)
                {
                    var player = chatGroup.membersList[0];
                    ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, displayPic, false, true);
                }
            }
            else
            {
                displayPic.sprite = CommonSprites.Instance.GroupProfilePic;
            }
        }

        // Passing false keeps the unselected state that ClearAll already set.
        SelectGroup(selectByDefault);
    }

    /// <summary>
    /// Player rows never call SelectGroup, so they start unselected from ClearAll.
    /// </summary>
    public void SetData(BasePlayer basePlayer, CommonUtils.GenericCallbackWithData selectionCallback, OnlineCheckboxDisplay display = OnlineCheckboxDisplay.NONE)
    {
        ClearAll();
        Player = basePlayer;
        selectCallback = selectionCallback;
        handlePositions(display);
        academyIcon.SetActive(false);
        globalIcon.SetActive(false);
        computerIcon.SetActive(false);
        groupName.text = Player.name;
        selectedGroupName.text = Player.name;
        ImageHandler.Instance.DownloadProfilePic(basePlayer.playerId, basePlayer.fbId, basePlayer.profilePicType, displayPic, false, true);
    }

    /// <summary>
    /// CHECKBOX moves the picture to -160 and the names to X 80 with width 380, leaving room for
    /// the checkbox on the left; NONE uses the widest names at 480.
    /// </summary>
    private void handlePositions(OnlineCheckboxDisplay display)
    {
        switch (display)
        {
            case OnlineCheckboxDisplay.NONE:
                checkbox.SetActive(false);
                onlineIcon.SetActive(false);
                ViewUtils.SetXPos(displayPicHolder, -250);
                ViewUtils.SetXPos(groupName.transform, 35);
                ViewUtils.SetWidth(groupName.transform, 480);
                ViewUtils.SetXPos(selectedGroupName.transform, 35);
                ViewUtils.SetWidth(selectedGroupName.transform, 480);
                break;
            case OnlineCheckboxDisplay.CHECKBOX:
                checkbox.SetActive(true);
                onlineIcon.SetActive(false);
                ViewUtils.SetXPos(displayPicHolder, -160);
                ViewUtils.SetXPos(groupName.transform, 80);
                ViewUtils.SetWidth(groupName.transform, 380);
                ViewUtils.SetXPos(selectedGroupName.transform, 80);
                ViewUtils.SetWidth(selectedGroupName.transform, 380);
                break;
            case OnlineCheckboxDisplay.ONLINE:
                checkbox.SetActive(false);
                onlineIcon.SetActive(true);
                ViewUtils.SetXPos(displayPicHolder, -195);
                ViewUtils.SetXPos(groupName.transform, 70);
                ViewUtils.SetWidth(groupName.transform, 430);
                ViewUtils.SetXPos(selectedGroupName.transform, 70);
                ViewUtils.SetWidth(selectedGroupName.transform, 430);
                break;
        }
    }

    /// <summary>
    /// Toggles only the glow; whether the online icon shows is set by the display mode.
    /// </summary>
    public bool Online { set { onlineGlow.SetActive(value); } }

    #region button clicks
    public void OnRowClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectCallback?.Invoke(this);
    }

    public void SelectGroup(bool select)
    {
        if (select)
            SelectGroup();
        else
            UnselectGroup();
    }

    /// <summary>
    /// The two name texts let the selected and unselected states look different; these methods keep
    /// exactly one of them active.
    /// </summary>
    public void SelectGroup()
    {
        selectedBG.SetActive(true);
        rightMark.SetActive(true);
        groupName.gameObject.SetActive(false);
        selectedGroupName.gameObject.SetActive(true);
    }

    public void UnselectGroup()
    {
        selectedBG.SetActive(false);
        rightMark.SetActive(false);
        groupName.gameObject.SetActive(true);
        selectedGroupName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Selection is read from the highlight background, so anything that toggles selectedBG changes
    /// this result.
    /// </summary>
    public bool IsSelected => selectedBG.activeSelf;

    /// <summary>
    /// Scales from 1 to 0 over 0.3 seconds and deactivates the row only when the tween completes.
    /// </summary>
    public void ShrinkMe()
    {
        transform.localScale = Vector3.one;
        transform.DOScale(0, 0.3f).OnComplete(delegate {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Activates the row before scaling it up from zero so the growth is visible.
    /// </summary>
    public void ShowMe()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.3f);
    }

    /// <summary>
    /// A player row stays visible for a null or empty search or for a case-insensitive substring
    /// match in the current culture, so "ook" keeps a row named "Rook". Group rows are always
    /// hidden.
    /// </summary>
    public void OnSearchPlayer(string searchString)
    {
        if (Player != null)
        {
            if (searchString == null || searchString.Length == 0)
            {
                gameObject.SetActive(true);
                return;
            }
            if (Player.name.IndexOf(searchString, System.StringComparison.CurrentCultureIgnoreCase) > -1)
            {
                gameObject.SetActive(true);
                return;
            }
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the references and the selection visuals; the layout, computerIcon, profilePicMasker
    /// and onlineGlow are left as they are.
    /// </summary>
    public void ClearAll()
    {
        ChatGroup = null;
        Player = null;
        selectCallback = null;
        selectedBG.SetActive(false);
        rightMark.SetActive(false);
        groupName.gameObject.SetActive(true);
        selectedGroupName.gameObject.SetActive(false);
        academyIcon.SetActive(false);
        globalIcon.SetActive(false);
        displayPic.sprite = null;
        groupName.text = "";
        selectedGroupName.text = "";
    }
    #endregion
}
