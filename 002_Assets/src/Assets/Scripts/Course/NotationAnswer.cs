/*
 * Shows one notation entry with add, delete, edit and backspace controls. A mask layer marks
 * whether the entry can be edited. Question entries are locked and stripped of their buttons,
 * while answer entries can be reopened with edit. The owner supplies callbacks for add, edit and
 * delete, and text is built up through AppendAnswer and trimmed by backspace.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class NotationAnswer : MonoBehaviour
{
    [SerializeField] Text notationText;
    [SerializeField] GameObject addButton;
    [SerializeField] GameObject deleteButton;
    [SerializeField] GameObject backDeleteButton;
    [SerializeField] GameObject nonEditMaskLayer;
    [SerializeField] GameObject editButton;

    bool isQuestion;
    CommonUtils.GenericCallback onAddClickCallback;
    CommonUtils.GenericCallback onEditClickCallback;
    CommonUtils.GenericCallbackWithData onDeleteClickCallback;

    /// <summary>
    /// Starts editable and empty, with add shown and delete hidden. SetData later changes this per
    /// entry type.
    /// </summary>
    void Awake()
    {
        notationText.text = "";
        addButton.SetActive(true);
        deleteButton.SetActive(false);
        backDeleteButton.SetActive(true);
        nonEditMaskLayer.SetActive(false);
    }

    public void SetData(string answer, bool isQuestion,CommonUtils.GenericCallback addCallback, CommonUtils.GenericCallback editCallback, CommonUtils.GenericCallbackWithData deleteCallback)
    {
        notationText.text = answer;
        onAddClickCallback = addCallback;
        onEditClickCallback = editCallback;
        onDeleteClickCallback = deleteCallback;
        this.isQuestion = isQuestion;

        // Question entries lose the add, edit and delete buttons, so their text field gets the
        // wider 160 width instead of 110.
        if (this.isQuestion)
        {
            MakeAnswerNonEditable();
            addButton.SetActive(false);
            editButton.SetActive(false);
            deleteButton.SetActive(false);
            ViewUtils.SetWidth(notationText.transform, 160);
        }
        else
        {
            editButton.SetActive(true);
            ViewUtils.SetWidth(notationText.transform, 110);
        }
    }

    public void MakeAnswerNonEditable()
    {
        nonEditMaskLayer.SetActive(true);
        backDeleteButton.SetActive(false);
    }

    public void MakeAnswerEditable()
    {
        nonEditMaskLayer.SetActive(false);
        backDeleteButton.SetActive(true);
    }

    /// <summary>
    /// Editability is read straight from the mask, so MakeAnswerNonEditable and MakeAnswerEditable
    /// are the only state behind it.
    /// </summary>
    public bool IsEditable
    {
        get { return !nonEditMaskLayer.activeSelf; }
    }

    public void AppendAnswer(string answer)
    {
        notationText.text += answer;
    }

    public void OnEditClick()
    {
        // Question entries ignore edit clicks.
        if (!isQuestion)
        {
            AudioObject.Instance.PlayButtonClick();
            if (onEditClickCallback != null)
            {
                // The callback runs before this entry is unmasked, so whatever the owner does
                // inside it, this entry still ends up editable.
                onEditClickCallback();
            }
            nonEditMaskLayer.SetActive(false);
            backDeleteButton.SetActive(true);
        }
    }

    public void OnBackDeleteClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The length check stops Substring from getting a length of -1 on empty text. For example,
        // "Nf3" becomes "Nf".
        if (notationText.text.Length > 0)
        {
            notationText.text = notationText.text.Substring(0, notationText.text.Length - 1);
        }
    }

    public void OnAddButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (onAddClickCallback != null)
        {
            onAddClickCallback();
        }
        // The add button is swapped for delete once pressed.
        addButton.SetActive(false);
        deleteButton.SetActive(true);
    }

    public void OnDeleteButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if(onDeleteClickCallback != null)
        {
            // The entry hands itself to the owner and does not destroy itself.
            onDeleteClickCallback(this);
        }
    }

    public string Notation
    {
        get { return notationText.text; }
    }
}
