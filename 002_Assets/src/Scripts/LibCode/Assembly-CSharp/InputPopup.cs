using CommonLib;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// InputPopup.cs
/// This class is responsible for input popup views.
/// 1. It is inherited from the information popup.
/// </summary>
public class InputPopup : InformationPopup {
    [SerializeField]
    InputField input;

    public string InputValue {
		get{
            return input.text.Trim();
        }
    }

    /*
     * This method is used to set data.
     * @params - 
     * header -> Header text of input popup.
     * message -> Message text of the input popu.
     * currentName -> The current text in the input popup.
     * buttonText -> Buttaon text of the pops up.
     */
    public void SetData(string header, string message, string currentName, string buttonText = "Save") {
        SetMessage(header, message, buttonText);
        input.text = currentName;
    }

    /*
     * If we dont have any input text the message will be shown as a toast.
     */
    public override void OnButtonClick() {

        if (input.text.Trim().Length > 0) {
            base.OnButtonClick();
        } else {
            AudioObject.Instance.PlayButtonClick();
            Toast.Instance.ShowToast(messageText.text, 2, Toast.DisplayPosition.Middle);
        }
    }
}
