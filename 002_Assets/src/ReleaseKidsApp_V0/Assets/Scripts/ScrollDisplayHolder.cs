/*
 * A single label in a snapping scroll list. SetDisplayText sets its text and callback,
 * OnItemSelect plays a click and passes the current text on only when a callback is set, and
 * SetAlpha fades the label.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class ScrollDisplayHolder : MonoBehaviour 
{
    public string Text => displayText.text;
    public float PreferredWidth => displayText.preferredWidth;

    [SerializeField] private Text displayText;
    private CommonUtils.GenericCallbackWithData callbackWithData;
    public void SetDisplayText(string text, CommonUtils.GenericCallbackWithData callbackWithData)
    {
        displayText.text = text;
        this.callbackWithData = callbackWithData;
    }

    public void OnItemSelect()
    {
        if (callbackWithData != null)
        {
            AudioObject.Instance.PlayButtonClick();
            callbackWithData(displayText.text);
        }
    }

    public void SetAlpha(float alpha)
    {
        ViewUtils.SetAlpha(displayText, alpha);
    }
}
