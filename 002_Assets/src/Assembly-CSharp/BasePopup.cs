/*
 * Wraps this object's own children in a shared popup frame, pushes its serialized layout settings
 * into that frame, and runs the open and close animations. The frame prefab is loaded once for all
 * popups and instantiated once per popup. When showPopup activates the object, OnEnable builds the
 * view, registers the popup with PopupUtils and starts the open animation. The close paths (close
 * button, outside press, timeout, external call) each start a fade, a move to a point, or an
 * immediate close, and each ends in onCloseComplete. onCloseComplete unregisters the popup,
 * deactivates it and fires the close callback. Setters store their value and also push it to the
 * frame once the frame exists; before that, updateView applies it.
 */
using CommonLib;
using UnityEngine;

public class BasePopup : MonoBehaviour
{
    /// <summary>
    /// Passed to popupClosed to tell subclasses which path closed the popup; BackKey is reported
    /// only by removingFromBackKey.
    /// </summary>
    protected enum CloseType { CloseButton, BackKey, OutsidePress, Timeout, External, HomeButton }

    /// <summary>
    /// Static, so the frame resource is fetched from PrefabHandler once and shared by every popup.
    /// </summary>
    private static Object loadedPrefabResource;

    [SerializeField]
    protected BasePopupPrefab.CloseButtonPlace closeButtonPlace = BasePopupPrefab.CloseButtonPlace.RIGHT;
    [SerializeField]
    protected int headerHeight = 100;
    [SerializeField]
    protected Vector2 popupSize = new Vector2(666, 1206);

    [SerializeField]
    protected string headerText = "Header Text";

    [SerializeField]
    private bool showHeader = true;
    [SerializeField]
    private bool showPopupBG = true;
    [SerializeField]
    private bool showTexture = true;

    [SerializeField]
    protected BasePopupPrefab.PopupPlace popupPlace;

    [SerializeField]
    private bool stretchPopupToFullScreen;

    [SerializeField]
    private bool backKeyClose = true;

    [SerializeField]
    private bool destroyOnClose;

    [SerializeField]
    private bool showCloseButton = true;

    [SerializeField]
    private float greyBGAlpha = 0.83f;

    [SerializeField]
    private bool greyBGClickClose = true;

    [SerializeField]
    protected int paddingLeft;
    [SerializeField]
    protected int paddingRight;
    [SerializeField]
    protected int paddingTop;
    [SerializeField]
    protected int paddingBottom;

    private BasePopupPrefab popupPrefab;
    private CommonUtils.GenericCallback popupCloseCallback;

    /// <summary>
    /// x and y are a point in this transform's local space, and z and w are the popup size when
    /// sliding; Vector4.zero means no point, so the bubble open and fade close are used instead.
    /// </summary>
    private Vector4 openClosePoint;

    /// <summary>
    /// Set only by showPopup; Update counts time only while it is above 0.1 seconds, so 0 means no
    /// timeout.
    /// </summary>
    private float autoCloseInSeconds;
    private float autoCloseTimeElapsed;

    /// <summary>
    /// Armed only when showPopup activates an inactive object and cleared by removePopup; when
    /// false, startPopupOpen goes straight to onOpenComplete.
    /// </summary>
    private bool animatePopupOpen;
    private bool animatePopupOpenWithAlpha=true;

    public const int SLIDE_FROM_TOP = 0;
    public const int SLIDE_FROM_LEFT = 1;
    public const int SLIDE_FROM_RIGHT = 2;
    public const int SLIDE_FROM_BOTTOM = 3;
    // No slide: the popup opens where it stands, at the centre.
    public static class LocationType { public const int Center = 4; }

    /// <summary>
    /// Passed to openFromAPoint; SlidePopup clears it, and hidePopup on an active popup sets it.
    /// </summary>
    private bool hideAndShowGreyBgWhileOpening;

    /// <summary>
    /// Set by showPopup before activation so that OnEnable knows to build and open the view;
    /// cleared in removePopup.
    /// </summary>
    private bool isOpen;

    protected virtual void Awake()
    {
        setPopupView();
    }

    void Update()
    {
        // With showPopup(3), both counters are reset once the elapsed time passes 3, so the
        // timeout fires once and the close is reported before the hide starts.
        if (autoCloseInSeconds > .1f)
        {
            autoCloseTimeElapsed += Time.deltaTime;
            if (autoCloseTimeElapsed > autoCloseInSeconds)
            {
                autoCloseTimeElapsed = 0;
                autoCloseInSeconds = 0;
                popupClosed(CloseType.Timeout);
                hidePopup();
            }
        }
    }


    protected virtual void setPopupView()
    {
        updateView();
        // Walks from the last child down, moving every child except the frame into it and putting
        // each at index 0, so children A, B keep the order A, B. The loop ends only when
        // childCount drops to one, so each setPopupChild call must take the child out of this
        // transform.
        int index = transform.childCount - 1;

        while (transform.childCount > 1)
        {
            Transform itemTransform = transform.GetChild(index--);
            if (itemTransform != popupPrefab.transform)
            {
                popupPrefab.setPopupChild(itemTransform);
                itemTransform.SetSiblingIndex(0);
            }
        }
        popupPrefab.SetBackTexture();
        // Hands the frame the grey background click, close button, open done and close done
        // handlers.
        popupPrefab.setCloseListeners(removingFromGreyBgClick, RemovingFromCloseButton, onOpenComplete, onCloseComplete);
    }
    protected void updateView()
    {
        if (loadedPrefabResource == null)
        {
            loadedPrefabResource = PrefabHandler.Instance.getLoadedPrefabResource<BasePopupPrefab>();
        }
        if (popupPrefab == null)
        {
            // Only the first call on an instance creates the frame; later calls reuse it and
            // reapply the settings.
            GameObject popupObject = Instantiate(loadedPrefabResource) as GameObject;
            popupObject.transform.SetParent(transform, false);
            popupPrefab = popupObject.GetComponent<BasePopupPrefab>();
        }

        // Full screen overrides popupSize with the screen size minus padding; for example, a left
        // and right padding of 20 each gives a width of TOTAL_SCREEN_WIDTH - 40.
        if (stretchPopupToFullScreen)
        {
            popupSize.x = GameConstants.TOTAL_SCREEN_WIDTH - paddingLeft - paddingRight;
            popupSize.y = GameConstants.TOTAL_SCREEN_HEIGHT - paddingTop - paddingBottom;
        }
        if (!showPopupBG)
        {
            showTexture = false;
        }
        // Keeps the frame first among the children, which the loop in setPopupView depends on.
        popupPrefab.transform.SetSiblingIndex(0);

        popupPrefab.StretchPopup();
        popupPrefab.CloseBtnPlace = closeButtonPlace;
        popupPrefab.popupSize = popupSize;
        popupPrefab.headerHeight = headerHeight;
        popupPrefab.showCloseButton = showCloseButton;
        popupPrefab.PaddingLeft = paddingLeft;
        popupPrefab.PaddingRight = paddingRight;
        popupPrefab.PaddingTop = paddingTop;
        popupPrefab.PaddingBottom = paddingBottom;
        popupPrefab.popupPlace = popupPlace;
        popupPrefab.GreyBGClickClose = greyBGClickClose;
        popupPrefab.greyBGAlpha = greyBGAlpha;
        popupPrefab.showHeader = showHeader;
        popupPrefab.showPopupBG = showPopupBG;
        popupPrefab.showTexture = showTexture;
        popupPrefab.HeaderText = headerText;
    }

    public GameObject OpenClosePoint
    {
        set
        {
            // The point is stored in local space with z and w set to zero. A point that lands
            // exactly on the local origin equals Vector4.zero, so it is treated as no point.
            if (value != null)
            {
                animatePopupOpenWithAlpha = true;
                Vector2 pos = transform.InverseTransformPoint(value.transform.position);
                openClosePoint = new Vector4();
                openClosePoint.x = pos.x;
                openClosePoint.y = pos.y;
                openClosePoint.z = 0;
                openClosePoint.w = 0;
            }
            else
            {
                openClosePoint = Vector4.zero;
            }
        }
    }

    public virtual void SlidePopup(int slidePlace)
    {
        // Starts at the frame's base position and moves one axis half a popup size past the named
        // screen edge, so the popup starts fully off screen. For example, SLIDE_FROM_TOP with a
        // height of 1206 sets y to TOP_END + 603. Any other value, including LocationType.Center,
        // keeps the base position.
        Vector2 pos = popupPrefab.BasePosition;
        animatePopupOpenWithAlpha = false;
        openClosePoint = new Vector4();
        openClosePoint.x = pos.x;
        openClosePoint.y = pos.y;
        openClosePoint.z = popupSize.x;
        openClosePoint.w = popupSize.y;

        switch (slidePlace)
        {
            case SLIDE_FROM_TOP:
                openClosePoint.y = GameConstants.TOP_END + popupSize.y * 0.5f;
                break;
            case SLIDE_FROM_LEFT:
                openClosePoint.x = GameConstants.LEFT_END - popupSize.x * 0.5f;
                break;
            case SLIDE_FROM_RIGHT:
                openClosePoint.x = GameConstants.RIGHT_END + popupSize.x * 0.5f;
                break;
            case SLIDE_FROM_BOTTOM:
                openClosePoint.y = GameConstants.BOTTOM_END - popupSize.y * 0.5f;
                break;
        }
        hideAndShowGreyBgWhileOpening = false;
    }

    public bool CloseWithOutsideClick
    {
        get
        {
            return greyBGClickClose;
        }
        set
        {
            greyBGClickClose = value;
        }
    }

    public bool CloseWithBackButton
    {
        get
        {
            return backKeyClose;
        }
        set
        {
            backKeyClose = value;
        }
    }

    public float GreyBGAlpha
    {
        set
        {
            greyBGAlpha = value;
            if (popupPrefab)
            {
                popupPrefab.greyBGAlpha = value;
            }
        }
    }

    public bool ShowHeader
    {
        set
        {
            showHeader = value;
            if (popupPrefab)
            {
                popupPrefab.showHeader = value;
            }
        }
    }

    public bool ShowCloseButton
    {
        set
        {
            showCloseButton = value;
            if (popupPrefab)
            {
                popupPrefab.showCloseButton = value;
            }
        }
    }

    public string HeaderText
    {
        get
        {
            return headerText;
        }
        set
        {
            headerText = value;
            if (popupPrefab)
            {
                popupPrefab.HeaderText = value;
            }
        }
    }

    public BasePopupPrefab.CloseButtonPlace CloseBtnPlace
    {
        set
        {
            closeButtonPlace = value;
            if (popupPrefab)
            {
                popupPrefab.CloseBtnPlace = value;
            }
        }
    }

    public BasePopupPrefab.PopupPlace PopupPlace
    {
        set
        {
            popupPlace = value;
            if (popupPrefab)
            {
                popupPrefab.popupPlace = value;
            }
        }
    }


    /// <summary>
    /// While stretched to full screen, the given value is ignored and the size is recomputed from
    /// the padding.
    /// </summary>
    public Vector2 resizePopup
    {
        set
        {
            if (stretchPopupToFullScreen)
            {
                popupSize.x = GameConstants.TOTAL_SCREEN_WIDTH - paddingLeft - paddingRight;
                popupSize.y = GameConstants.TOTAL_SCREEN_HEIGHT - paddingTop - paddingBottom;
            }
            else
            {
                popupSize = value;
            }
            if (popupPrefab)
            {
                popupPrefab.popupSize = popupSize;
            }
        }
    }

    /// <summary>
    /// Does not recompute the size, so a stretched popup keeps its old size until updateView or
    /// resizePopup runs.
    /// </summary>
    public void setPadding(int left, int right, int top, int bottom)
    {
        paddingLeft = left;
        paddingRight = right;
        paddingTop = top;
        paddingBottom = bottom;
        if (popupPrefab != null)
        {
            popupPrefab.PaddingTop = top;
            popupPrefab.PaddingLeft = left;
            popupPrefab.PaddingRight = right;
            popupPrefab.PaddingBottom = bottom;
            popupPrefab.popupPlace = popupPlace;
        }
    }

    public CommonUtils.GenericCallback PopupCloseCallback
    {
        set
        {
            popupCloseCallback = value;
        }
    }

    /// <summary>
    /// Does nothing unless greyBGClickClose is set; the hide starts before the close is reported.
    /// </summary>
    private void removingFromGreyBgClick()
    {
        if (greyBGClickClose)
        {
            hidePopup();
            popupClosed(CloseType.OutsidePress);
        }
    }

    /// <summary>
    /// With hardClose, the animation is skipped and onCloseComplete runs at once.
    /// </summary>
    public void RemoveFromOutside(bool hardClose=false)
    {
        hidePopup(hardClose);
        popupClosed(CloseType.External);
    }

    public void RemovingFromCloseButton()
    {// Don't set the gameobject to false from here as we have to create a fading animation
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
        popupClosed(CloseType.CloseButton);
    }

    /// <summary>
    /// Only reports BackKey to popupClosed; it does not call hidePopup.
    /// </summary>
    public virtual void removingFromBackKey()
    {// Don't set the gameobject to false from here as we have to create a fading animation
        popupClosed(CloseType.BackKey);
    }

    public void SetActive(bool active)
    {
        if (active)
        {
            showPopup();
        }
        else
        {
            hidePopup();
        }
    }

    /// <summary>
    /// The timeout and open animation are armed only when the object was inactive; on a popup that
    /// is already open, this just brings it to the front. isOpen must be set before SetActive
    /// because OnEnable checks it.
    /// </summary>
    public virtual void showPopup(float autoCloseInSeconds = 0)
    {
        isOpen = true;
        if (!this.gameObject.activeSelf)
        {
            animatePopupOpen = true;
            this.autoCloseInSeconds = autoCloseInSeconds;
            this.gameObject.SetActive(true);
        }
        this.transform.SetAsLastSibling();
    }

    public virtual void hidePopup()
    {
        hidePopup(false);
    }

    public virtual void hidePopup(bool hardClose)
    {
        // Nothing happens on an inactive popup. onCloseComplete is the close handler given to the
        // frame in setPopupView; a hard close calls it directly.
        if (this.gameObject.activeSelf)
        {
            if (hardClose)
            {
                onCloseComplete();
            }
            else
            {
                if (openClosePoint == Vector4.zero)
                {
                    popupPrefab.fadeClose();
                }
                else
                {
                    popupPrefab.closeToAPoint(openClosePoint);
                }
            }
            hideAndShowGreyBgWhileOpening = true;
        }
    }


    /// <summary>
    /// If the object is activated without showPopup, isOpen is false, so the view is not built or
    /// registered.
    /// </summary>
    protected void OnEnable()
    {
        if (isOpen)
        {
            setPopupView();
            PopupUtils.Instance.SetNewPopup(this);
            startPopupOpen();
        }
    }

    protected virtual void startPopupOpen()
    {
        // Without the flag, the open completes immediately with no animation.
        if (animatePopupOpen)
        {
            if (openClosePoint == Vector4.zero)
            {
                popupPrefab.bubbleOpen();
            }
            else
            {
                popupPrefab.openFromAPoint(openClosePoint, animatePopupOpenWithAlpha, hideAndShowGreyBgWhileOpening);
            }
        }
        else
        {
            onOpenComplete();
        }
    }

    protected virtual void onOpenComplete()
    {
    }

    /// <summary>
    /// OnDisable and OnDestroy also call removePopup, so it can run more than once per close.
    /// </summary>
    protected virtual void onCloseComplete()
    {
        removePopup();
        if (destroyOnClose)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        removePopup();
    }

    private void OnDisable()
    {
        removePopup();
    }

    /// <summary>
    /// Resets the timer and the animation flag, returns the frame to its base position, and
    /// deactivates the object.
    /// </summary>
    protected virtual void removePopup()
    {
        PopupUtils.Instance.RemovePopupEntry(this);
        autoCloseInSeconds = 0;
        autoCloseTimeElapsed = 0;
        animatePopupOpen = false;
        if (popupPrefab != null)
        {
            popupPrefab.ResetToBasePosition();
        }

        // SetActive(false) re-enters removePopup through OnDisable while isOpen is still true, so
        // the inner call fires the callback and clears isOpen, and the outer call then skips it.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }

        if (isOpen)
        {
            if (popupCloseCallback != null)
            {
                popupCloseCallback();
            }
            // Cleared after firing, so each later open needs a new callback.
            popupCloseCallback = null;
        }
        isOpen = false;
    }

    public bool IsOpen
    {
        get
        {
            return isOpen;
        }
    }


    /// <summary>
    /// Empty by default; called by the close paths with the reason.
    /// </summary>
    protected virtual void popupClosed(CloseType closeType)
    {
    }

    public virtual void OnAppResume()
    {

    }

    /// <summary>
    /// Empty by default, for subclasses to override.
    /// </summary>
    public virtual void OnNewPopupAdded(BasePopup popup)
    {
        
    }
}
