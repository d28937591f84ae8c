using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ListSelectionPopup.cs
/// This class is used to instantiate list selector popup views.
/// 1. It init the elements and set data.
/// </summary>
public class ListSelectionPopup : BasePopup {

    [SerializeField]
    ListSelectionItem listItem;

    CommonUtils.GenericCallbackWithData selectCallback;

    /*
     * For the selection of institution
     * @params
     * chatGroupList, chat group, means user belongs to different chat group like institution level.
     * selectedGroup, set teh selected chat group.
     * selectCallback, to set the callback of other classes/
     * header, header text message on the popup
     */
    public void SetData(List<ChatGroup> chatGroupList, ChatGroup selectedGroup,
        CommonUtils.GenericCallbackWithData selectCallback, string header = "Select the Batch") {

        HeaderText = header;

        int itemCount = chatGroupList.Count;
        listItem.SetData(chatGroupList[0].groupName, chatGroupList[0], setSelected);

        for (int i = 1; i < itemCount; i++) {
            ListSelectionItem newView = Instantiate(listItem);
            newView.transform.SetParent(listItem.transform.parent, false);
            newView.SetData(chatGroupList[i].groupName, chatGroupList[i], setSelected);
        }

        int noOfItemSize = 175 + (itemCount - 1) * 70;
        popupSize.y = noOfItemSize > 1000 ? 1000 : noOfItemSize;
        updateView();

        setSelected(selectedGroup != null ? selectedGroup.groupName : "");

        this.selectCallback = selectCallback;
    }

    /*
      * For the selection of state.
      * @params
      * stateDetailList, list of states to choose from.
      * selectedState, set the selected state.
      * selectCallback, to set the callback of other classes/
      * header, header text message on the popup
      */
    public void SetData(List<StateDetails> stateDetailList, StateDetails selectedState,
        CommonUtils.GenericCallbackWithData selectCallback, string header = "Select Item") {

        HeaderText = header;

        int itemCount = stateDetailList.Count;
        listItem.SetData(stateDetailList[0].stateName, stateDetailList[0], setSelected);

        for (int i = 1; i < itemCount; i++) {
            ListSelectionItem newView = Instantiate(listItem);
            newView.transform.SetParent(listItem.transform.parent, false);
            newView.SetData(stateDetailList[i].stateName, stateDetailList[i], setSelected);
        }

        int noOfItemSize = 175 + (itemCount - 1) * 70;
        popupSize.y = noOfItemSize > 1000 ? 1000 : noOfItemSize;
        updateView();

        setSelected(selectedState != null ? selectedState.stateName : "");

        this.selectCallback = selectCallback;
    }

    /*
     * This method is to loop through item below.
     */
    private void setSelected(object selectedKey) {
        string key = selectedKey.ToString();
        Transform container = listItem.transform.parent;
        int itemCount = container.childCount;
        object data = null;
        for (int i = 0; i < itemCount; i++) {
            ListSelectionItem item = container.GetChild(i).GetComponent<ListSelectionItem>();
            if (key.Equals(item.Key)) {
                data = item.DataValue;
                item.Selected = true;
            } else {
                item.Selected = false;
            }
        }

        if (selectCallback != null) {
            selectCallback(data);
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => { hidePopup(); });
        }
    }
}
