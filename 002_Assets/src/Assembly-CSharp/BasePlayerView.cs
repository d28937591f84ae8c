/*
 * Base view for one player slot, showing name, rating, profile picture, volume and live icons, and
 * a video area. Awake clears the slot first, and one of the SetPlayerData overloads then fills it.
 * A null playerData marks an empty slot. SetVideoCall supplies the call objects that SetVolume
 * needs before it can forward volume. ProfilePicClicked picks a tournament or a plain profile
 * request, depending on tournamentID.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Messages;

public class BasePlayerView : MonoBehaviour {
    [SerializeField]
    protected Image profilePic;
    [SerializeField]
    protected Text playerName;

    [SerializeField]
    protected TextMeshProUGUI playerNameMeshPro;
    [SerializeField]
    protected Text playerRating;
    [SerializeField]
    protected Text ratingChangeText;
    [SerializeField]
    protected RectTransform videoParent;
    [SerializeField]
    protected GameObject volumeHolder;
    [SerializeField]
    protected GameObject halfVolumeIcon;
    [SerializeField]
    protected GameObject fullVolumeIcon;
    [SerializeField]
    protected GameObject muteIcon;
    [SerializeField]
    protected GameObject liveIcon;

#pragma warning disable 414
    /// <summary>
    /// Null means the slot is empty, and PlayerID and PlayerName then return 0 and "".
    /// </summary>
    protected BasePlayer playerData;
    /// <summary>
    /// Set by the tournament overload or from the game table. A value of 0 or less sends a plain
    /// profile request.
    /// </summary>
    protected long tournamentID;
    protected VideoCallHolder videoCallHolder;
    protected VideoCallLayer videoCallLayer;
#pragma warning disable 414

    void Awake () {
        ClearPlayer();
    }

    public virtual void SetPlayerData(BasePlayer player, string ratingChange="", bool showRating=true, bool isBigProfile=false) {

        playerData = player;
        // The name goes to the Text if one is assigned, otherwise to the TextMeshPro field.
        if (playerName!=null) {
            playerName.text = playerData.name;
        } else if (playerNameMeshPro != null) {
            playerNameMeshPro.text = playerData.name;
        }
        if (playerRating != null) {
            if (showRating) {
                playerRating.text = "" + playerData.rating;
            } else {
                playerRating.text = "";
            }
        }
        if(ratingChangeText != null) {
            ratingChangeText.text = ratingChange;
        }

        ImageHandler.Instance.DownloadProfilePic(playerData.playerId, playerData.fbId, playerData.profilePicType, profilePic, isBigProfile);
    }

    /// <summary>
    /// Tournament overload: it shows standing and name, so standing 3 with name X gives "3.X".
    /// Points replace the rating.
    /// </summary>
    public void SetPlayerData(TournamentPlayer player, long tournamentID) {
        playerData = player;
        this.tournamentID = tournamentID;
        playerName.text = "" + player.currentStanding + "." + playerData.name;
        if (playerRating != null) {
            playerRating.text = "" + player.points;
        }
        ImageHandler.Instance.DownloadProfilePic(playerData.playerId, playerData.fbId, playerData.profilePicType, profilePic);
    }

    public void ResetProfileWidth(int maxWidth = 650) {
        // Picture width plus the name's preferred width plus 30 padding, capped at maxWidth. For
        // example, 100 + 600 + 30 = 730 becomes 650.
        float width = profilePic.rectTransform.rect.width + playerName.preferredWidth + 30;
        if (width > maxWidth) width = maxWidth;
        ViewUtils.SetWidth(this.transform, width);
    }
    public long PlayerID {
        get {
            if (playerData == null) {
                return 0;
            } else {
                return playerData.playerId;
            }
        }
    }

    public string PlayerName {
        get {
            if (playerData == null) {
                return "";
            } else {
                return playerData.name;
            }
        }
    }

    public void SetVolume(float volume) {
        // A volume of 0.95 shows the full icon only, and 0.5 shows the half icon only. A volume of
        // 0.02 shows both the half and mute icons, since half is always the opposite of full.
        fullVolumeIcon.SetActive(volume > 0.9f);
        halfVolumeIcon.SetActive(!fullVolumeIcon.activeSelf);
        muteIcon.SetActive(volume < 0.05f);

        // Forwards the volume only once SetVideoCall has supplied a layer.
        if (videoCallLayer != null) {
            videoCallLayer.SetVolume(volume, videoCallHolder);
        }
    }

    /// <summary>
    /// Unmuting shows the full icon whatever the last volume was.
    /// </summary>
    public virtual void MutePlayer(bool mute) {
        fullVolumeIcon.SetActive(!mute);
        halfVolumeIcon.SetActive(mute);
        muteIcon.SetActive(mute);
    }


    public virtual void ClearPlayer() {

        playerData = null;
        if (playerName!=null) {
            playerName.text = "";
        }
        if (playerNameMeshPro != null) {
            playerNameMeshPro.text = "";
        }
        if (profilePic != null) {
            profilePic.sprite = CommonSprites.Instance.SingleProfilePic;

        }
        if (playerRating!=null) {
            playerRating.text = "";
        }
        if (volumeHolder != null) {
            volumeHolder.SetActive(false);
        }
        // Hides the live icon, if one is assigned.
        IsLive = false;
    }

    public virtual void ProfilePicClicked() {
        if (playerData != null) {
            AudioObject.Instance.PlayButtonClick();
            // At a tournament game table, the table's tournament id replaces the stored one.
            if (BaseController.Instance is GameTableController && GameTableController.Instance.IsTournament) {
                tournamentID = GameTableController.Instance.TournamentID;
            }
            if (tournamentID > 0) {
                BaseController.Instance.SendTournamentProfileRequest(playerData.playerId, tournamentID);
            } else {
                BaseController.Instance.SendViewProfileRequest(playerData.playerId);
            }
        }
    }

    public void SetVideoCall(VideoCallHolder callHolder, VideoCallLayer callLayer) {
		// Only at the game table, and there only during coaching or a video-call tournament, or
		// for a player other than the local one.
		bool showVolumeIcon = BaseController.Instance is GameTableController &&
			(GameTableController.Instance.IsOnlineCoaching || GameTableController.Instance.IsVideoCallTournament  || this.PlayerID != CommonLib.PlayerInfo.Instance.playerId);
		volumeHolder.gameObject.SetActive(showVolumeIcon);

        this.videoCallHolder = callHolder;
        this.videoCallLayer = callLayer;
    }

    public RectTransform VideoHolder {
        get {
            return videoParent;
        }
    }

    public Vector2 VideoHolderSize {
        get {
            return videoParent.rect.size;
        }
        set {
            videoParent.sizeDelta = value;
        }
    }

    public Vector2 VideoHolderPosition {
        get {
            return videoParent.localPosition;
        }
    }

    /// <summary>
    /// Only stored here; this class never reads it.
    /// </summary>
    public bool StretchVideo {
        get;
        set;
    }

    public bool IsLive {
        get {
            // Reports live when no live icon is assigned.
            return liveIcon == null || liveIcon.activeSelf;
        }
        set {
            if (liveIcon != null) {
                liveIcon.SetActive(value);
            }
        }
    }
}
