/*
 * One selectable entry in the opponent's-move list. SetData stores the move name and callback and
 * shows the notation in both the normal and selected texts. OnSelect passes this view to the
 * callback, and Selected reads or toggles the highlight object.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsMoveView : MonoBehaviour
{
    [SerializeField] private Text description;
    [SerializeField] private GameObject selectedView;
    [SerializeField] private Text selectedDescription;

    private string moveName;
    private CommonUtils.GenericCallbackWithData callback;

    public void SetData(string moveName, string moveNotation, CommonUtils.GenericCallbackWithData selectCallback)
    {
        this.moveName = moveName;
        description.text = selectedDescription.text = moveNotation;
        callback = selectCallback;
    }

    public void OnSelect()
    {
        AudioObject.Instance.PlayButtonClick();
        // With no callback set, a click only plays the sound.
        callback?.Invoke(this);
    }

    public bool Selected
    {
        get
        {
            return selectedView.activeSelf;
        }
        set
        {
            selectedView.SetActive(value);
        }
    }

    public string MoveName
    {
        get
        {
            return moveName;
        }
    }
}
