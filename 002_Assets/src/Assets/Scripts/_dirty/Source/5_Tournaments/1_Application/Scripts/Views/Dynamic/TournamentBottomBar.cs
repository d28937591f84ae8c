/*
 * A three-tab bar for leaderboard, pairing and prizes, which fires a callback when the selected
 * tab changes. Awake lays out the buttons as equal thirds of the screen width. Initiate stores the
 * callback and selects the default tab with isPreselecting set, which skips the click sound and
 * reports the tab even when it is already selected. Later clicks play the sound and call back only
 * when the selection actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentBottomBar : MonoBehaviour
{
    public enum BottomBarItems
    {
        Leaderboard, Pairing, Prizes
    }

    [SerializeField]
    Button leaderboardButton, pairingButton, prizesButton;

    [SerializeField]
    Image leaderboardSelectedImage, pairingSelectedImage, prizesSelectedImage;

    [SerializeField]
    GameObject leaderboardNotifIcon, pairingNotifIcon, prizesNotifIcon;

    [SerializeField]
    Text leaderboardNotifText, pairingNotifText, prizesNotifText;
    
    /// <summary>
    /// isPreselection is true only for the callback made from Initiate.
    /// </summary>
    public delegate void SelectionCallback(BottomBarItems selectedItem, bool isPreselection);

    /// <summary>
    /// Set only during Initiate, so every other call counts as a user click.
    /// </summary>
    bool isPreselecting;
    SelectionCallback selectionCallback;

    #region -------------------------- Initialization -------------------------

    void Awake()
    {
        ViewUtils.SetWidth(transform, GameConstants.TOTAL_SCREEN_WIDTH);
        // With a 900-unit width, each button is 300 wide and placed at -300, 0 and 300, so the
        // middle button sits at x = 0.
        float buttonWidth = GameConstants.TOTAL_SCREEN_WIDTH / 3.0f;

        ViewUtils.SetWidth(leaderboardButton.transform, buttonWidth);
        ViewUtils.SetWidth(pairingButton.transform, buttonWidth);
        ViewUtils.SetWidth(prizesButton.transform, buttonWidth);

        ViewUtils.SetXPos(leaderboardButton.transform, -buttonWidth);
        ViewUtils.SetXPos(pairingButton.transform, 0);
        ViewUtils.SetXPos(prizesButton.transform, buttonWidth);
    }

    public void Initiate(BottomBarItems defaultSelection, SelectionCallback selectionCallback)
    {
        this.selectionCallback = selectionCallback;
        isPreselecting = true;
        // Passing a value that isn't one of the three tabs selects nothing and makes no callback.
        switch (defaultSelection)
        {
            case BottomBarItems.Leaderboard:
                SelectedLeaderboard();
                break;

            case BottomBarItems.Pairing:
                SelectedPairing();
                break;

            case BottomBarItems.Prizes:
                SelectedPrizes();
                break;
        }
        isPreselecting = false;
    }

    #endregion

    #region -------------------------- Button Click Methods ---------------------

    public void SelectedLeaderboard()
    {
        if (isPreselecting == false) { AudioObject.Instance.PlayButtonClick(); }
        // The active state of the highlight image serves as the record of the current selection;
        // clicking the tab that is already selected does nothing.
        if (leaderboardSelectedImage.gameObject.activeSelf == false)
        {
            clearAllSelection();
            leaderboardSelectedImage.gameObject.SetActive(true);
            // Moves the button to the end of its parent, so it draws on top of its neighbours.
            leaderboardButton.transform.SetAsLastSibling();
            sendCallback(BottomBarItems.Leaderboard);
        }
        else
        {
            if (isPreselecting == true)
            {
                sendCallback(BottomBarItems.Leaderboard);
            }
        }
    }

    public void SelectedPairing()
    {
        if (isPreselecting == false) { AudioObject.Instance.PlayButtonClick(); }
        if (pairingSelectedImage.gameObject.activeSelf == false)
        {
            clearAllSelection();
            pairingSelectedImage.gameObject.SetActive(true);
            pairingButton.transform.SetAsLastSibling();
            sendCallback(BottomBarItems.Pairing);
        }
        else
        {
            if (isPreselecting == true)
            {
                sendCallback(BottomBarItems.Pairing);
            }
        }
    }

    public void SelectedPrizes()
    {
        if (isPreselecting == false) { AudioObject.Instance.PlayButtonClick(); }
        if (prizesSelectedImage.gameObject.activeSelf == false)
        {
            clearAllSelection();
            prizesSelectedImage.gameObject.SetActive(true);
            prizesButton.transform.SetAsLastSibling();
            sendCallback(BottomBarItems.Prizes);
        }
        else
        {
            if (isPreselecting == true)
            {
                sendCallback(BottomBarItems.Prizes);
            }
        }
    }

    #endregion

    #region -------------------------- Private Methods --------------------------

    /// <summary>
    /// Turns off all three highlights so the next one enabled is the only one shown.
    /// </summary>
    private void clearAllSelection()
    {
        leaderboardSelectedImage.gameObject.SetActive(false);
        pairingSelectedImage.gameObject.SetActive(false);
        prizesSelectedImage.gameObject.SetActive(false);
    }

    private void sendCallback(BottomBarItems selected)
    {
        if (selectionCallback != null)
        {
            selectionCallback(selected, isPreselecting);
        }
    }

    #endregion
}
