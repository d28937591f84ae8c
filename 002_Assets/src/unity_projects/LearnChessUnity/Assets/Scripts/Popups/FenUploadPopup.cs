/*
 * Popup for entering a FEN string: it clears the field whenever it is shown, and the update button
 * either opens an error popup for empty input or hides itself so callers can read the entry
 * through FEN.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class FenUploadPopup : BasePopup
{
    [SerializeField]
    private InputField inputField;

    public override void showPopup(float autoCloseInSeconds = 0f)
    {
        base.showPopup(autoCloseInSeconds);
        inputField.text = "";
    }

    public void OnUpdateClick()
    {
        // Only emptiness is checked, so any non-empty text closes the popup.
        if (inputField.text.Length == 0)
        {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            infoPopup.SetMessage("Error", "Please enter a valid FEN.", "Okay");
            infoPopup.showPopup();
        }
        else
        {
            hidePopup();
        }
    }

    public string FEN
    {
        get
        {
            return inputField.text;
        }
    }
}
