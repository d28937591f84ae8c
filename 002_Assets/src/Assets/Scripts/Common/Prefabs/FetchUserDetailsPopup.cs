/*
 * A popup that takes a login ID, validates it, and then either sends a fetch-user-details request
 * to the base controller or shows an error that clears the field when dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CommonLib;

public class FetchUserDetailsPopup : BasePopup
{
    [SerializeField]
    private InputField inputField;

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        base.showPopup(autoCloseInSeconds);
        inputField.text = "";
    }

    public void OnFetchClick()
    {
        // The validator's result is either the accepted ID or a message containing "Error". An
        // accepted ID with "@" goes in the request's email field, and any other ID goes in mobile.
        // The error text shown drops the first five characters, which is the length of "Error".
        string validationRes = Utilities.ValidateLoginId(inputField.text);

        if (!validationRes.Contains("Error"))
        {
            inputField.text = validationRes;
            Messages.FetchUserDetailsRequest request = new Messages.FetchUserDetailsRequest();

            if (validationRes.Contains("@"))
                request.email = validationRes;
            else
                request.mobile = validationRes;

            BaseController.Instance.CheckStateDetails(request);
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1, true);
            info.ShowCloseButton = false;
            info.SetMessage("Error", validationRes.Substring("Error".Length), "Okay");
            info.SetCallback(info.hidePopup, () =>
            {
                inputField.text = "";
            });
            info.showPopup();
        }
    }

    public string LoginID
    {
        get
        {
            return inputField.text;
        }
    }
}
