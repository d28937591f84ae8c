/*
 * Selectable user row that shows a name and profile picture. Selection is shown only by alpha, 1
 * when selected and 0.25 otherwise, on both the check mark and the background. A tap either passes
 * the decision to a callback or toggles the row itself, and the selected state is read back from
 * the background alpha.
 */
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class CoachingSelectingUserView : MonoBehaviour
{
    private const float NON_SELECTED_ALPHA = 0.25f;

    [SerializeField] private Image selectedBG;
    [SerializeField] private Image rightMark;
    [SerializeField] private Image playerPic;
    [SerializeField] private Text nameText;

    private BasePlayer playerData;
    private UserSelectCallback onSelectCallback;

    private void Awake()
    {
        if (rightMark != null)
        {
            rightMark.gameObject.SetActive(true);
            selectedBG.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The local player's row always shows as selected, whatever isSelected says.
    /// </summary>
    public void SetData(BasePlayer playerData, bool isSelected, UserSelectCallback selectCallback = null)
    {
        this.playerData = playerData;

        nameText.text = this.playerData.name;

        onSelectCallback = selectCallback;

        ImageHandler.Instance.DownloadProfilePic(this.playerData.playerId, this.playerData.fbId, this.playerData.profilePicType, playerPic);

        if (rightMark != null)
        {
            float showAlpha = isSelected || this.playerData.playerId == PlayerInfo.Instance.playerId ? 1 : NON_SELECTED_ALPHA;
            ViewUtils.SetAlpha(rightMark, showAlpha);
            ViewUtils.SetAlpha(selectedBG, showAlpha);
        }
    }

    /// <summary>
    /// An alpha below 0.5 means unselected, so a tap requests selection. With a callback set, the
    /// row does not change itself; SelectView must be called to update it.
    /// </summary>
    public void OnSelect()
    {
        if (rightMark != null)
        {
            AudioObject.Instance.PlayButtonClick();

            if (onSelectCallback != null)
            {
                onSelectCallback(selectedBG.color.a < 0.5f, playerData.playerId);
            }
            else
            {
                SelectView(selectedBG.color.a < 0.5f);
            }
        }
    }

    public void SelectView(bool select)
    {
        if (rightMark != null)
        {
            float showAlpha = select ? 1 : NON_SELECTED_ALPHA;
            ViewUtils.SetAlpha(rightMark, showAlpha);
            ViewUtils.SetAlpha(selectedBG, showAlpha);
        }
    }

    /// <summary>
    /// The 0.5 threshold separates 1 from 0.25.
    /// </summary>
    public bool IsSelected => selectedBG != null && selectedBG.color.a > 0.5f;
    /// <summary>
    /// Returns -1 before SetData has run.
    /// </summary>
    public long ID
    {
        get
        {
            if (playerData == null)
            {
                return -1;
            }
            else
            {
                return playerData.playerId;
            }
        }
    }

    public delegate void UserSelectCallback(bool isSelect, params long[] playersList);
}
