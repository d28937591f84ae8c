/*
 * Drives one row of a multiple-choice editor: a numbered header, a text input, an add/delete
 * button pair and a selected mark. The owning window supplies callbacks for add, delete and
 * select, and the row only reports these clicks. Adding, deleting and deselecting other rows are
 * all left to the owner.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class MultiChoiceAnswerOption : MonoBehaviour
{
    [SerializeField] Text optionHeader;
    [SerializeField] InputField optionInput;
    [SerializeField] GameObject addButton;
    [SerializeField] GameObject deleteButton;
    [SerializeField] GameObject selectedMark;

    CommonUtils.GenericCallback addCallback;
    CommonUtils.GenericCallbackWithData deleteCallback;
    CommonUtils.GenericCallback onOptionSelectCallback;

    /// <summary>
    /// Must be called before the buttons are used. Each callback is checked for null when its click
    /// fires.
    /// </summary>
    public void SetCallback(CommonUtils.GenericCallback onAddClick, CommonUtils.GenericCallbackWithData onDeleteCallback, CommonUtils.GenericCallback onOptionSelect)
    {
        addCallback = onAddClick;
        deleteCallback = onDeleteCallback;
        onOptionSelectCallback = onOptionSelect;
    }

    public void OnAddButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (addCallback != null)
        {
            addCallback();
        }
        // After adding, this row shows its delete button and the new row shows add.
        ActivateAddButton(false);
    }

    /// <summary>
    /// Resets every visible field, because the owner creates new rows by cloning an existing one,
    /// which may carry text and a selection.
    /// </summary>
    public void OnAddNewOption(int index)
    {
        gameObject.SetActive(true);
        SetIndex(index);
        OptionValue = "";
        OptionSelected = false;
        ActivateAddButton(true);
    }

    public void SetIndex(int index)
    {
        // Moving the row to last sibling makes on-screen order follow the order of SetIndex calls.
        // The header is 1-based, so index 2 shows "Option 3 - ".
        transform.SetAsLastSibling();
        optionHeader.text = "Option " + (index + 1) + " - ";
    }

    /// <summary>
    /// Shows exactly one of the add and delete buttons. A row lacking either still works.
    /// </summary>
    public void ActivateAddButton(bool activateAdd)
    {
        if(addButton != null)
        {
            addButton.SetActive(activateAdd);
        }
        if (deleteButton != null)
        {
            deleteButton.SetActive(!activateAdd);
        }
    }

    public void OnDeleteButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (deleteCallback != null)
        {
            deleteCallback(this);
        }
    }

    public void OnSelectButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A click on a row that is already selected does nothing, so a selection cannot be undone
        // this way. Otherwise the owner clears all marks first, then this row is marked, leaving
        // one selection.
        if (!selectedMark.activeSelf)
        {
            if (onOptionSelectCallback != null)
            {
                onOptionSelectCallback();
            }
            selectedMark.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the full header text, such as "Option 2 - ", not just the number.
    /// </summary>
    public string OptionName
    {
        get { return optionHeader.text; }
    }

    public string OptionValue
    {
        get { return optionInput.text; }
        set { optionInput.text = value; }
    }

    public bool OptionSelected
    {
        get { return selectedMark.activeSelf; }
        set { selectedMark.SetActive(value); }
    }
}
