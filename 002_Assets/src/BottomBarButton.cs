/*
 * A bottom-bar tab button that stores its index and selection callback. A null or empty name keeps
 * the current label. Selecting runs the callback, shows the highlight and moves the button to last
 * sibling so it draws on top. A click does this only when not already selected and a callback
 * exists, while SelectButton(true) always does it.
 */
using UnityEngine;
using CommonLib;
using UnityEngine.UI;

public class BottomBarButton : MonoBehaviour
{
    [SerializeField]
    private GameObject selectedImage;
    [SerializeField]
    private Text buttonNameText;

    private CommonUtils.GenericCallbackWithData selectCallback;

    private int myDisplayIndex;

    public int ButtonIndex { get { return myDisplayIndex; } }

    public void ShowButton(int index, string buttonName, CommonUtils.GenericCallbackWithData callback)
    {
        gameObject.SetActive(true);
        myDisplayIndex = index;
        selectCallback = callback;
        if (buttonName != null && buttonName.Length > 0)
        {
            buttonNameText.text = buttonName;
        }
    }

    public void OnButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        SelectButton(false);
    }
    
    public void SelectButton(bool forceChange)
    {
        if( forceChange || (!selectedImage.activeSelf && selectCallback != null))
        {
            selectCallback(this);
            selectedImage.SetActive(true);
            transform.SetAsLastSibling();
        }
    }

    public void Deselect()
    {
        selectedImage.SetActive(false);
    }
}
