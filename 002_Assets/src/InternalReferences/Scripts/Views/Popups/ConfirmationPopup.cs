/*
 * Drives a yes/no confirmation dialog built on BasePopup: a header and message, two callbacks, and
 * optional custom button labels. Callers set the callbacks and text before showing it. The click
 * handlers only play a click sound and invoke the stored callback; they do not close the popup
 * themselves. When closing completes, ClearAll puts the instance back to its default buttons and
 * close options, so every reuse starts from the same state.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : BasePopup
{
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text yesButtonText;
    [SerializeField]
    private Text noButtonText;
    [SerializeField]
    private Image yesButtonImage;
    [SerializeField]
    private Image noButtonImage;
    [SerializeField]
    private Text customYesText;
    [SerializeField]
    private Text customNoText;

    public delegate void YesCallback();
    public delegate void NoCallback();

    private YesCallback yesCallback;
    private NoCallback noCallback;

    public void SetCallback(YesCallback yesCallback, NoCallback noCallback)
    {
        this.yesCallback = yesCallback;
        this.noCallback = noCallback;
    }

    public void SetMessage(string header, string message)
    {
        this.HeaderText = header;
        this.messageText.text = message;
    }

    /// <summary>
    /// Hides the standard labels and images and writes the given strings into the custom labels
    /// instead. ClearAll is what makes the standard ones visible again.
    /// </summary>
    public void SetYesNoButtonText(string yesButtonText, string noButtonText, int fontSize = 40)
    {
        this.yesButtonText.gameObject.SetActive(false);
        this.noButtonText.gameObject.SetActive(false);

        this.yesButtonImage.gameObject.SetActive(false);
        this.noButtonImage.gameObject.SetActive(false);

        customYesText.text = yesButtonText;
        customNoText.text = noButtonText;

        customYesText.fontSize = fontSize;
        customNoText.fontSize = fontSize;
    }

    public void OnYesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        yesCallback?.Invoke();
    }

    public void OnNoClick()
    {
        AudioObject.Instance.PlayButtonClick();
        noCallback?.Invoke();
    }

    /// <summary>
    /// The base close logic runs first, and the reset follows it.
    /// </summary>
    protected override void onCloseComplete()
    {
        base.onCloseComplete();
        ClearAll();
    }

    /// <summary>
    /// Also drops both callbacks, so a stale handler cannot fire on the next use. The custom labels
    /// are emptied rather than hidden.
    /// </summary>
    public void ClearAll()
    {
        yesCallback = null;
        noCallback = null;
        yesButtonText.gameObject.SetActive(true);
        noButtonText.gameObject.SetActive(true);
        yesButtonImage.gameObject.SetActive(true);
        noButtonImage.gameObject.SetActive(true);
        customYesText.text = "";
        customNoText.text = "";
        ShowCloseButton = true;
        CloseWithBackButton = true;
        CloseWithOutsideClick = true;
    }
}
