/*
 * Shows the selected chat group (batch) and, when more than one is assigned, lets the user choose
 * another from a list popup. Assigning SelectedBatch updates the label and invokes the stored
 * callback, while SetSelectedBatch only updates the label. SetBatchList must be called first
 * because it stores the list and the callback that the click handler and the property use.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class QuestionBatchesView : MonoBehaviour {
    [SerializeField] private GameObject batchDropdownHide;
    [SerializeField] private TextMeshProUGUI batchText;
    [SerializeField] private bool showBatchText = true;
    private ChatGroup selectedBatch;
    private List<ChatGroup> assignedChatGroupList;
    private CommonUtils.GenericCallbackWithData onGroupChangeCallback;
    public void SetBatchList(List<ChatGroup> assignedBatches, CommonUtils.GenericCallbackWithData onGroupChangeCallback, ChatGroup initialBatchSelection = null) {
        assignedChatGroupList = assignedBatches;
        this.onGroupChangeCallback = onGroupChangeCallback;
        // Without an initial choice, the first assigned batch is used, so the list must not be
        // empty. Both paths go through the property, so the callback fires during setup.
        if (initialBatchSelection == null) {
            SelectedBatch = assignedChatGroupList[0];
        }
        else {
            SelectedBatch = initialBatchSelection;
        }
        // With one batch or none, the hide overlay is shown and OnQuestionBatchClick ignores
        // clicks.
        batchDropdownHide.SetActive(assignedChatGroupList.Count <= 1);
    }
    public ChatGroup SelectedBatch {
        get {
            return selectedBatch;
        }
        set {
            SetSelectedBatch(value);
            onGroupChangeCallback?.Invoke(value);
        }
    }
    /// <summary>
    /// Changes only the label and the stored value, without invoking the callback.
    /// </summary>
    public void SetSelectedBatch(ChatGroup selectedBatch) {
        this.selectedBatch = selectedBatch;
        batchText.text = (showBatchText? "Batch : " : "") + this.selectedBatch.groupName;
    }
    public void OnQuestionBatchClick() {
        if (!batchDropdownHide.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            ListSelectionPopup listPopup = PrefabHandler.Instance.getSingleTonPrefabs<ListSelectionPopup>(PopupLayer.Instance.Layer2, true);
            listPopup.SetData(assignedChatGroupList, SelectedBatch, 
                (object selected) => {
                    SelectedBatch = (ChatGroup)selected;
                }, "Select the Batch");
            listPopup.showPopup(0f);
        }
    }
}
