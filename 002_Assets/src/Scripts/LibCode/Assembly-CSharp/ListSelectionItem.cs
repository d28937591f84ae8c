using CommonLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ListSelectionItem.cs
/// This class is responsible identify the selected item for selectors.
/// </summary>
public class ListSelectionItem : MonoBehaviour {

    [SerializeField]
    Text description;

    [SerializeField]
    GameObject selectedView;

    [SerializeField]
    Text selectedDescription;

    CommonUtils.GenericCallbackWithData callback;

    public object DataValue{
		get;
		private set;
	}

    /*
     * This method is to init data.
     * @params - 
     * key -> for the data entry
     * data value -> any data value.
     * selectCallback -> callback function.
     */
    public void SetData(string key, object dataValue, CommonUtils.GenericCallbackWithData selectCallback) {
        this.DataValue = dataValue;
        description.text = key;
        selectedDescription.text = key;
        this.callback = selectCallback;
    }

    /*
     * on selecting any entry.
     */
    public void OnSelect() {
        AudioObject.Instance.PlayButtonClick();
        if (callback != null) {
            callback(description.text);
        }
    }

    /*
     * Whether this entry is shown as selected.
     */
    public bool Selected {
        get {
            return selectedView.activeSelf;
        }
        set {
            selectedView.SetActive(value);
        }
    }

    public string Key {
        get {
            return description.text;
        }
    }
}
