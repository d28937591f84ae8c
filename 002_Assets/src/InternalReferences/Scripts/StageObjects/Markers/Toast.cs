using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message shown for a while over everything (on the top popup layer), then hidden.
/// </summary>
public class Toast : MonoBehaviour
{
    public enum DisplayPosition
    {
        Middle,
        Bottom
    }

    [SerializeField]
    private Transform toastHolder;
    [SerializeField]
    private Text messageText;

    // Distance of a Bottom toast from the bottom of the screen
    private const float BOTTOM_MARGIN = 200f;

    private static Toast instance;

    private Coroutine hideRoutine;

    private void Awake()
    {
        instance = this;
        toastHolder.gameObject.SetActive(false);
    }

    public static Toast Instance
    {
        get
        {
            return instance;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Shows the message for duration seconds, in place of the one shown, if any.
    /// </summary>
    public void ShowToast(string message, float duration, DisplayPosition position = DisplayPosition.Bottom)
    {
        if (PopupLayer.Instance != null && toastHolder.parent != PopupLayer.Instance.TopPopupLayer)
        {
            toastHolder.SetParent(PopupLayer.Instance.TopPopupLayer, false);
        }
        toastHolder.SetAsLastSibling();

        messageText.text = message;
        ViewUtils.SetYPos(toastHolder, position == DisplayPosition.Middle ? 0 : GameConstants.BOTTOM_END + BOTTOM_MARGIN);
        toastHolder.gameObject.SetActive(true);

        if (hideRoutine != null)
        {
            StopCoroutine(hideRoutine);
        }
        hideRoutine = StartCoroutine(hideAfter(duration));
    }

    private IEnumerator hideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        toastHolder.gameObject.SetActive(false);
        hideRoutine = null;
    }
}
