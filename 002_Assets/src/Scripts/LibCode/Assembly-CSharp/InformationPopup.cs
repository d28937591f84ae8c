using CommonLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// InformationPopup.cs
/// This class is responsible for all types of custom info popup views.
/// 1. It initializes has all basic cutom info popup elements.
/// 2. It can be reused to make other popups as well.
/// </summary>
public class InformationPopup : BasePopup {

    [SerializeField]
    protected Text messageText;
    [SerializeField]
    Text buttonText;
    [SerializeField]
    Transform buttonSize;

    const int MIN_TEXT_WIDTH = 140;
    const int TEXT_GAP = 60;

    CommonUtils.GenericCallback buttonClickCallback;
    CommonUtils.GenericCallback closeCallback;

    public void SetCallback(CommonUtils.GenericCallback buttonClickCallback, CommonUtils.GenericCallback closeCallback = null) {
        this.buttonClickCallback = buttonClickCallback;
        this.closeCallback = closeCallback;
    }

    /*
     * This method is used to set message;
     * @param
     * header, The header text of the popup
     * message, message text of the pop up.
     * buttonText, button text of the pop up.
     */
    public virtual void SetMessage(string header, string message, string buttonText = "Okay") {
        clearAll();
        HeaderText = header;
        messageText.text = message;
        this.buttonText.text = buttonText;
        float maxWidth = MIN_TEXT_WIDTH;
        if (this.buttonText.preferredWidth > maxWidth) {
            maxWidth = this.buttonText.preferredWidth;
        }
        ViewUtils.SetWidth(buttonSize, maxWidth + TEXT_GAP);
    }

    /*
    * This method is for OnClick of button of the pop up.
    */
    public virtual void OnButtonClick() {
        AudioObject.Instance.PlayButtonClick();
        if (buttonClickCallback != null) {
            buttonClickCallback();
        } else {
            hidePopup();
        }

        buttonClickCallback = null;
    }

    /*
    * This method is for when you close the popup.
    */
    protected override void removePopup() {
        base.removePopup();
        if (closeCallback != null) {
            closeCallback();
        }
        clearAll();
    }

    /*
     * You can see it as defult value init.
     */
    private void clearAll() {
        closeCallback = null;
        buttonClickCallback = null;
        //This 3 values are been set to defult value, if there has been any change in the showcase.
        ShowCloseButton = true;
        CloseWithBackButton = true;
        CloseWithOutsideClick = true;
    }
}
