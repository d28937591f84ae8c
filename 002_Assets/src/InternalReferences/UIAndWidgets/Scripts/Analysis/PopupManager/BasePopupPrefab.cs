/*
 * Builds and animates a generic popup shell: a full-screen grey backdrop, a header, a close
 * button, and a content area (popupView) that holds child content. Setters configure the padding,
 * size and placement. The popupPlace setter computes and stores basePosition, which the open and
 * close animations use as their rest point, so padding and popupSize should be set before
 * popupPlace, and popupPlace before opening. Open and close animations use DOTween and then invoke
 * the callbacks registered through setCloseListeners. The click handlers only forward to those
 * callbacks.
 */
using CommonLib;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BasePopupPrefab : MonoBehaviour
{
    [SerializeField] private CanvasGroup fullPopup;
    [SerializeField] private Image popupBG;
    [SerializeField] private Image greyBG;
    [SerializeField] private Image texture;

    [SerializeField] private RectTransform popupView;
    [SerializeField] private RectTransform header;
    [SerializeField] private Text headerText;
    [SerializeField] private Button closeButton;
    /// <summary>
    /// Kept at alpha 0 from Awake until setPopupSize has placed the button, so it never appears at
    /// its old spot.
    /// </summary>
    [SerializeField] private CanvasGroup closeButtonAlpha;

    public enum CloseButtonPlace
    {
        LEFT,
        RIGHT
    }

    public enum PopupPlace
    {
        CENTER,
        LEFT,
        TOP,
        RIGHT,
        BOTTOM,
        LEFT_BOTTOM,
        LEFT_TOP,
        RIGHT_TOP,
        RIGHT_BOTTOM
    }

    /// <summary>
    /// The close button is inset 30 units from the popup's side edge.
    /// </summary>
    private int closeButtonX = -30;
    private CloseButtonPlace closeButtonPlace;

    private bool greyBGClickClose;

    private int paddingLeft;
    private int paddingRight;
    private int paddingTop;
    private int paddingBottom;

    private Vector2 basePosition;

    private CommonUtils.GenericCallback grayBGClickCallback;
    private CommonUtils.GenericCallback closeButtonCallback;

    private CommonUtils.GenericCallback animateOpenCallback;
    private CommonUtils.GenericCallback animateCloseCallback;

    private void Awake()
    {
        closeButtonAlpha.alpha = 0f;
    }

    /// <summary>
    /// Any callback may be null. In that case the matching click or animation end does nothing
    /// beyond the animation.
    /// </summary>
    public void setCloseListeners(CommonUtils.GenericCallback grayBGClickCallback, CommonUtils.GenericCallback closeButtonCallback, CommonUtils.GenericCallback animateOpenCallback, CommonUtils.GenericCallback animateCloseCallback)
    {
        this.grayBGClickCallback = grayBGClickCallback;
        this.closeButtonCallback = closeButtonCallback;

        this.animateOpenCallback = animateOpenCallback;
        this.animateCloseCallback = animateCloseCallback;
    }

    public bool showTexture
    {
        set
        {
            texture.enabled = value;
        }
    }

    public void SetBackTexture()
    {
        // Moves the texture to the first sibling, so it draws behind its siblings.
        texture.transform.SetSiblingIndex(0);
    }

    public void StretchPopup()
    {
        // Sizes the grey backdrop to the full screen constants.
        greyBG.rectTransform.sizeDelta = new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT);
    }

    public bool showPopupBG
    {
        set
        {
            popupBG.enabled = value;
        }
    }

    public int PaddingLeft
    {
        set
        {
            paddingLeft = value;
        }
    }

    public int PaddingRight
    {
        set
        {
            paddingRight = value;
        }
    }

    public int PaddingTop
    {
        set
        {
            paddingTop = value;
        }
    }

    public int PaddingBottom
    {
        set
        {
            paddingBottom = value;
        }
    }

    public string HeaderText
    {
        set
        {
            headerText.text = value;
        }
    }

    /// <summary>
    /// Below 0.01, the backdrop stays active at that alpha when click-to-close is on, so it can
    /// still catch clicks; otherwise it is disabled. Any higher value shows it at that alpha.
    /// </summary>
    public float greyBGAlpha
    {
        set
        {
            if (value < 0.01f)
            {
                if (greyBGClickClose)
                {
                    ViewUtils.SetAlpha(greyBG, value);
                }
                else
                {
                    greyBG.gameObject.SetActive(false);
                }
            }
            else
            {
                ViewUtils.SetAlpha(greyBG, value);
                greyBG.gameObject.SetActive(true);
            }
        }
    }

    public bool showHeader
    {
        set
        {
            header.gameObject.SetActive(value);
        }
    }

    public bool GreyBGClickClose
    {
        set
        {
            // This flag is read only by greyBGAlpha; it does not gate clickedGrayBG.
            greyBGClickClose = value;
        }
    }

    public CloseButtonPlace CloseBtnPlace
    {
        set
        {
            closeButtonPlace = value;
        }
    }

    public Vector2 popupSize
    {
        // The size applies at once, but the close button is placed after a 0.01 s delay. If
        // scheduling the delay throws, for example because the Scene0Controller instance is
        // missing, the placement happens immediately instead.
        set
        {
            popupView.sizeDelta = value;
            try
            {
                Scene0Controller.Instance.CallAfterDelay(0.01f, delegate
                {
                    setPopupSize(value);
                });
            } catch(Exception)
            {
                setPopupSize(value);
            }
            
        }
    }

    /// <summary>
    /// The button sits at the top side corner. Example: for a 600×400 popup on the right, x = 300 −
    /// 30 = 270 and y = 200 − 30 = 170. On the left, x becomes −270 and the button is mirrored with
    /// scale.x = −1. Popups at least screen-wide move another 10 inward, and screen-high ones use
    /// −45 for y.
    /// </summary>
    private void setPopupSize(Vector2 size)
    {
        Vector2 buttonScale = Vector2.one;
        float x = size.x / 2 + closeButtonX - (size.x > GameConstants.TOTAL_SCREEN_WIDTH - 1 ? 10 : 0);
        float y = -30;

        if (closeButtonPlace == CloseButtonPlace.LEFT)
        {
            x = x * -1;
            buttonScale.x = -1;
        }

        // Change close button position according to popup's height
        if (size.y > GameConstants.TOTAL_SCREEN_HEIGHT - 1)
        {
            y = -45;
        }

        closeButton.transform.localScale = buttonScale;
        closeButton.transform.SetPosition(x, size.y / 2 + y);
        closeButtonAlpha.alpha = 1f;
    }

    public int headerHeight
    {
        set
        {
            // Only the height is configurable; the width delta is fixed at −5.
            header.sizeDelta = new Vector2(-5, value);
        }
    }

    public bool showCloseButton
    {
        set
        {
            closeButton.gameObject.SetActive(value);
        }
    }

    public void clickedCloseButton()
    {
        if (closeButtonCallback != null)
        {
            closeButtonCallback();
        }
    }

    public void clickedGrayBG()
    {
        if (grayBGClickCallback != null)
        {
            grayBGClickCallback();
        }
    }

    public void setPopupChild(Transform child)
    {
        child.SetParent(popupView, false);
    }

    public PopupPlace popupPlace
    {
        // Reads padding and popupView.rect at set time, so later padding or size changes do not
        // move the popup. CENTER offsets it by the padding differences; for example, a left
        // padding of 20 and a right padding of 0 give x = 20. The setter also resets the scale and
        // makes the popup fully opaque.
        set
        {
            Vector2 position = Vector2.zero;
            switch(value)
            {
                case PopupPlace.LEFT:
                    {
                        position.x = leftPosition; break;
                    }
                case PopupPlace.RIGHT:
                    {
                        position.x = rightPosition; break;
                    }
                case PopupPlace.TOP:
                    {
                        position.y = topPosition; break;
                    }
                case PopupPlace.BOTTOM:
                    {
                        position.y = bottomPosition; break;
                    }
                case PopupPlace.LEFT_BOTTOM:
                    {
                        position.x = leftPosition;
                        position.y = bottomPosition; break;
                    }
                case PopupPlace.LEFT_TOP:
                    {
                        position.x = leftPosition;
                        position.y = topPosition; break;
                    }
                case PopupPlace.RIGHT_TOP:
                    {
                        position.x = rightPosition;
                        position.y = topPosition; break;
                    }
                case PopupPlace.RIGHT_BOTTOM:
                    {
                        position.x = rightPosition;
                        position.y = bottomPosition; break;
                    }
                case PopupPlace.CENTER:
                    {
                        position.x = paddingLeft - paddingRight;
                        position.y = paddingBottom - paddingTop; break;
                    }
            }

            basePosition = position;

            popupView.transform.localPosition = position;
            popupView.transform.localScale = Vector3.one;
            fullPopup.alpha = 1;

        }
    }

    private float leftPosition
    {
        get
        {
            // Puts the popup's left edge paddingLeft units inside LEFT_END. For a 400-wide popup,
            // the centre lands 200 + paddingLeft to the right of LEFT_END. The other three edges
            // mirror this.
            return GameConstants.LEFT_END + popupView.rect.width / 2 + paddingLeft;
        }
    }

    private float rightPosition
    {
        get
        {
            return GameConstants.RIGHT_END - popupView.rect.width / 2 - paddingRight;
        }
    }

    private float topPosition
    {
        get
        {
            return GameConstants.TOP_END - popupView.rect.height / 2 - paddingTop;
        }
    }

    private float bottomPosition
    {
        get
        {
            return GameConstants.BOTTOM_END + popupView.rect.height / 2 + paddingBottom;
        }
    }

    public Vector2 BasePosition
    {
        get
        {
            return new Vector2(basePosition.x, basePosition.y);
        }
    }

    public void ResetToBasePosition()
    {
        popupView.transform.localPosition = basePosition;
    }

    /// <summary>
    /// The popup starts at the point given by openPoint.x and y, scaled so that its size equals z
    /// by w. For example, a 400×300 popup opened from a 40×30 point starts at 0.1 scale. It then
    /// moves and scales back to basePosition over 0.2 s. The joined tweens run in parallel.
    /// </summary>
    public void openFromAPoint(Vector4 openPoint, bool withAlpha, bool hideAndShowGreyBg)
    {
        Vector2 fullSize = popupView.sizeDelta;

        popupView.localPosition = new Vector2(openPoint.x, openPoint.y);
        popupView.localScale = new Vector2(openPoint.z / fullSize.x, openPoint.w / fullSize.y);
        fullPopup.alpha = 1;

        float openInOutTime = 0.2f;

        // The backdrop is re-shown in OnComplete by reapplying its current alpha through
        // greyBGAlpha, but only when an open callback is registered.
        if (hideAndShowGreyBg)
        {
            greyBG.gameObject.SetActive(false);
        }

        Sequence openCombo = DOTween.Sequence();

        if (withAlpha)
        {
            fullPopup.alpha = 0;
            openCombo.Join(DOTween.To(() => fullPopup.alpha, x => fullPopup.alpha = x, 1, openInOutTime).SetEase(Ease.OutQuad));
        }

        openCombo.Join(popupView.DOLocalMove(basePosition, openInOutTime, true));
        openCombo.Join(popupView.DOScale(Vector3.one, openInOutTime));

        openCombo.OnComplete(() =>
        {
            if (animateOpenCallback != null)
            {
                greyBGAlpha = greyBG.color.a;
                animateOpenCallback();
            }
        });
    }

    /// <summary>
    /// The reverse of openFromAPoint: it snaps to basePosition at full scale, then shrinks toward
    /// the point while fading to 0.2 rather than 0. The close callback fires when the sequence
    /// ends.
    /// </summary>
    public void closeToAPoint(Vector4 closePoint)
    {
        Vector2 toPoint = new Vector2(closePoint.x, closePoint.y);
        Vector2 fullSize = popupView.sizeDelta;
        Vector2 scalePoint = new Vector2(closePoint.z / fullSize.x, closePoint.w / fullSize.y);

        popupView.localPosition = basePosition;
        popupView.localScale = Vector2.one;

        fullPopup.alpha = 1;

        float inOutTime = 0.2f;

        Sequence closeCombo = DOTween.Sequence();
        closeCombo.Join(popupView.DOLocalMove(toPoint, inOutTime, true));
        closeCombo.Join(popupView.DOScale(scalePoint, inOutTime));
        closeCombo.Join(DOTween.To(() => fullPopup.alpha, x => fullPopup.alpha = x, 0.2f, inOutTime).SetEase(Ease.InQuad));
        closeCombo.OnComplete(() =>
        {
            if (animateCloseCallback != null)
            {
                animateCloseCallback();
            }
        });
    }

    /// <summary>
    /// An elastic scale from 0.9 to 1 over 0.6 s. It does not move the popup, so it relies on the
    /// position set earlier.
    /// </summary>
    public void bubbleOpen()
    {
        fullPopup.alpha = 1;
        popupView.localScale = new Vector2(0.9f, 0.9f);

        popupView.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutElastic).OnComplete(() =>
        {
            if (animateOpenCallback != null)
            {
                animateOpenCallback();
            }
        });
    }

    /// <summary>
    /// The scale and fade run as separate tweens of equal length. The close callback is tied only
    /// to the fade finishing.
    /// </summary>
    public void fadeClose()
    {
        popupView.transform.localScale = Vector3.one;

        fullPopup.alpha = 1;

        float time = 0.3f;

        popupView.transform.DOScale(new Vector3(0.5f, 0.5f), time);
        DOTween.To(() => fullPopup.alpha, x => fullPopup.alpha = x, 0, time).OnComplete(() =>
        {
            if (animateCloseCallback != null)
            {
                animateCloseCallback();
            }
        });
    }
}
