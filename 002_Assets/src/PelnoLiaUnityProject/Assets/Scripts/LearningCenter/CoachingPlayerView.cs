/*
 * Participant tile for the coaching screen that adds raise-hand animation, coach mute and
 * video-off buttons, and a highlight mode to BasePlayerView. Highlight mode lifts a member tile
 * into a separate panel. Tap handlers send a message through MessageHandler, and the coach buttons
 * also apply it locally through GameTableController; incoming events reach the tile through
 * CoachingMembersPanel. Highlight state is read from the tile's scale, so highlightPlayer and
 * removePlayerHighlight must keep their 1.5 and 1 scale tweens.
 */
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoachingPlayerView : BasePlayerView
{
    [SerializeField] private GameObject videoOffIcon;
    [SerializeField] private Image raiseHandIcon;
    [SerializeField] private Image glowPanel;

    /// <summary>
    /// Both panels are null for coach tiles and after ClearPlayer, which turns off highlighting.
    /// </summary>
    private Transform highlightedParentPanel;
    private Transform nonHighlightedParentPanel;

    /// <summary>
    /// Position in the highlight panel's local space, saved so the tile can animate back before it
    /// is returned to the grid.
    /// </summary>
    private Vector2 myInitialPosition;
    private int myInitialSiblingIndex;

    /// <summary>
    /// Null until the first raise. A playing sequence is what marks a hand as raised.
    /// </summary>
    private Sequence raiseHandAnimation;

    /// <summary>
    /// Glow and icon start invisible. Both are touched only when the glow panel is assigned.
    /// </summary>
    private void Awake()
    {
        if (glowPanel != null)
        {
            ViewUtils.SetAlpha(glowPanel, 0);
            ViewUtils.SetAlpha(raiseHandIcon, 0);
        }
    }

    public void SetParentPanel(Transform highlightPanel, Transform nonHighlightPanel)
    {
        highlightedParentPanel = highlightPanel;
        nonHighlightedParentPanel = nonHighlightPanel;
    }

    /// <summary>
    /// Acts only on member tiles and only for the online coach. A scale above 1 means the tile is
    /// highlighted, so a tap toggles highlight off with mute true, or on with mute false. A raised
    /// hand is lowered through GameTableController first.
    /// </summary>
    public override void ProfilePicClicked()
    {
        if (highlightedParentPanel != null && GameTableController.Instance.AmIOnlineCoach)
        {
            AudioObject.Instance.PlayButtonClick();

            var unmuteUser = new UnmuteUser();
            unmuteUser.coachingID = GameTableController.Instance.CoachingID;
            unmuteUser.selectedPlayerId = PlayerID;

            if (raiseHandAnimation != null && raiseHandAnimation.IsPlaying())
            {
                GameTableController.Instance.OnRaiseHand(new RaiseHand()
                {
                    coachingID = GameTableController.Instance.CoachingID,
                    raisedHandUser = PlayerID,
                    raiseStatus = false
                }, false);
            }

            if (transform.localScale.x > 1)
            {
                removePlayerHighlight();
                unmuteUser.mute = true;
            }
            else
            {
                highlightPlayer();
                unmuteUser.mute = false;
            }

            MessageHandler.Instance.SendMessage(unmuteUser);
        }
    }

    /// <summary>
    /// Allowed on the local player's own tile or for the controlling coach. The requested state is
    /// the inverse of the current mute icon, and it is both sent and applied locally.
    /// </summary>
    public void OnVoiceMuteClick()
    {
        if (PlayerID == PlayerInfo.Instance.playerId || GameTableController.Instance.AmIControllingCoach)
        {
            AudioObject.Instance.PlayButtonClick();
            
            var coachMute = new CoachMute()
            {
                coachingID = GameTableController.Instance.CoachingID,
                coachID = PlayerID,
                mute = !muteIcon.activeSelf
            };
            
            MessageHandler.Instance.SendMessage(coachMute);
            GameTableController.Instance.OnCoachMute(coachMute);
        }
    }

    public void OnVideoOffClick()
    {
        if (PlayerID == PlayerInfo.Instance.playerId || GameTableController.Instance.AmIControllingCoach)
        {
            AudioObject.Instance.PlayButtonClick();

            var coachVideoOff = new CoachVideoOff()
            {
                coachingID = GameTableController.Instance.CoachingID,
                coachID = PlayerID,
                isVideoOff = !videoOffIcon.activeSelf
            };

            MessageHandler.Instance.SendMessage(coachVideoOff);
            GameTableController.Instance.OnCoachVideoOff(coachVideoOff);
        }
    }

    public void OnCoachVideoOff(bool videoOff)
    {
        if (videoOffIcon != null)
        {
            videoOffIcon.SetActive(videoOff);
        }
    }

    #region RAISE HAND ANIMATION
    public bool IsHandRaisedUser => raiseHandAnimation != null && raiseHandAnimation.IsPlaying();

    public void StartRaiseHandAnimation(bool raiseHand)
    {
        if (raiseHand)
        {
            startRaiseHandAnimation();
        }
        else
        {
            killRaiseHandAnimation();
        }
    }

    /// <summary>
    /// Moves the tile to the front of its parent's child order. The icon shrinks from 1.5 to 1
    /// while the glow fades in; the sequence runs linearly and yoyos forever until killed.
    /// </summary>
    private void startRaiseHandAnimation()
    {
        transform.SetAsFirstSibling();

        ViewUtils.SetAlpha(glowPanel, 0);
        ViewUtils.SetAlpha(raiseHandIcon, 1);
        raiseHandIcon.transform.localScale = new Vector3(1.5f, 1.5f);

        raiseHandAnimation = DOTween.Sequence();
        raiseHandAnimation
            .Join(raiseHandIcon.transform.DOScale(1, 0.5f))
            .Join(glowPanel.DOFade(1, 0.5f))
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo)
            .OnKill(() =>
            {
                // Killing the sequence hides both the glow and the icon, so lowering a hand needs
                // no extra cleanup.
                ViewUtils.SetAlpha(glowPanel, 0);
                ViewUtils.SetAlpha(raiseHandIcon, 0);
            });
    }

    private void killRaiseHandAnimation()
    {
        if (raiseHandAnimation != null && raiseHandAnimation.IsPlaying())
        {
            raiseHandAnimation.Kill();
        }
    }
    #endregion

    #region MEMBER HIGHLIGHT
    public void OnUnmuteUser(UnmuteUser unmuteUser)
    {
        if (PlayerID == unmuteUser.selectedPlayerId)
        {
            if (unmuteUser.mute)
            {
                removePlayerHighlight();
            }
            else
            {
                highlightPlayer();
            }
        }
    }

    /// <summary>
    /// Saves the position in highlight-panel space so that after reparenting with
    /// worldPositionStays false, setting localPosition keeps the tile in place. It then tweens to
    /// the panel centre at 1.5x over 0.2s. It also lowers any raised hand and unmutes.
    /// </summary>
    private void highlightPlayer()
    {
        if (highlightedParentPanel != null)
        {
            killRaiseHandAnimation();
            MutePlayer(false);

            myInitialPosition = highlightedParentPanel.InverseTransformPoint(transform.position);
            myInitialSiblingIndex = transform.GetSiblingIndex();

            highlightedParentPanel.gameObject.SetActive(true);
            transform.SetParent(highlightedParentPanel, false);
            transform.SetAsLastSibling();
            transform.localPosition = myInitialPosition;
            transform.DOScale(1.5f, 0.2f);
            transform.DOLocalMove(Vector3.zero, 0.2f);
        }
    }

    /// <summary>
    /// Mute falls back to the global mute-all flag. Reparenting waits for the scale tween to
    /// finish, so the return animation plays inside the highlight panel, which is then hidden.
    /// </summary>
    private void removePlayerHighlight()
    {
        MutePlayer(GameTableController.Instance.MuteAllUsers);
        killRaiseHandAnimation();

        transform.DOLocalMove(myInitialPosition, 0.2f);
        transform.DOScale(1, 0.2f)
                 .OnComplete(() =>
                 {
                     transform.SetParent(nonHighlightedParentPanel, false);
                     transform.SetSiblingIndex(myInitialSiblingIndex);
                     highlightedParentPanel.gameObject.SetActive(false);
                 });
    }
    #endregion
    
    /// <summary>
    /// Dropping the panel references keeps a pooled, reused tile from highlighting until
    /// SetParentPanel runs again.
    /// </summary>
    public override void ClearPlayer()
    {
        base.ClearPlayer();

        highlightedParentPanel = null;
        nonHighlightedParentPanel = null;
        killRaiseHandAnimation();
    }
}
