/*
 * Represents one selectable list row. Its label doubles as the row's name, and the check mark's
 * active state is the only record of whether it is selected.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class EnPassantRow : MonoBehaviour
{
    [SerializeField]
    private Text rowText;
    [SerializeField]
    private GameObject checkMark;

    private CommonUtils.GenericCallbackWithData selectCallback;

    public void SetData(string rowName, CommonUtils.GenericCallbackWithData clickCallback)
    {
        // Reactivates the row, since the owning popup hides surplus rows.
        gameObject.SetActive(true);
        rowText.text = rowName;
        this.selectCallback = clickCallback;
    }

    public void SelectRow(bool select)
    {
        checkMark.SetActive(select);
    }

    public void OnRowClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Passes itself so the owner can tell which row was clicked.
        selectCallback?.Invoke(this);
    }

    public bool IsSelected
    {
        get
        {
            return checkMark.activeSelf;
        }
    }

    public string RowName
    {
        get
        {
            return rowText.text;
        }
    }
}
