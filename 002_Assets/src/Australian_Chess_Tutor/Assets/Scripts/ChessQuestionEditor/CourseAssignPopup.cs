/*
 * Popup for sharing course content with the chat groups of the current institution, fetched with
 * the non-single-user group filter, showing one checkbox row per group. It opens in one of two
 * modes. In the first, it lists a set of selected course questions by title. In the second, it
 * shows a single file-structure node through its settings panel, which offers rename and delete.
 * Rows start checked when the group already shares the content. Toggling a row sends an assign or
 * unassign request message and reports the group id through the matching callback.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CourseAssignPopup : BasePopup
{
    [SerializeField]
    private CourseFolderSettings settingsPanel;

    [SerializeField]
    private Transform groupHolder;

    [SerializeField]
    private GameObject selectedQuestionsHolder;

    [SerializeField]
    private TextMeshProUGUI selectedQuestionsText;

    private List<GroupSelectionRow> groupsList = new List<GroupSelectionRow>();
    /// <summary>
    /// IDs of the selected questions; sent with every request and left empty in node mode.
    /// </summary>
    private List<long> questionIDList = new List<long>();

    private FileStructureNode nodeData;

    private CommonUtils.GenericCallback deleteCallback;

    private CommonUtils.GenericCallbackWithData assignCallback;
    private CommonUtils.GenericCallbackWithData unassignCallback;

    private List<PGNLinkData> courseQuestionList;

    private long fileID;
    private int fileType;
    string folderPath = "";

    /// <summary>
    /// Question mode. fileType is fixed at 2 here, whatever the node's own type, and each question
    /// adds a line such as "3: title" to the header text.
    /// </summary>
    public void SetData(FileStructureNode courseFile, List<PGNLinkData> courseQuestionList, CommonUtils.GenericCallbackWithData assignCallback, CommonUtils.GenericCallbackWithData unassignCallback)
    {
        questionIDList.Clear();
        this.assignCallback = assignCallback;
        this.unassignCallback = unassignCallback;

        var questionListString = "<b>Selected Questions :</b>";
        foreach (var question in courseQuestionList)
        {
            questionIDList.Add(question.QuestionID);
            questionListString += "\n" + question.Index + ": " + question.QuestionTitle;
        }
        this.courseQuestionList = courseQuestionList;
        fileID = courseFile.fileID;
        fileType = 2;

        selectedQuestionsHolder.SetActive(true);
        settingsPanel.gameObject.SetActive(false);

        selectedQuestionsText.text = questionListString;

        refreshPlayers(true);
    }

    /// <summary>
    /// Node mode. Folders (fileType 0) are addressed by path, and other nodes by fileID.
    /// </summary>
    public void SetData(FileStructureNode node, CommonUtils.GenericCallbackWithData renameCallback, CommonUtils.GenericCallback deleteCallback)
    {
        nodeData = node;
        if(node.fileType == 0)
        {
            folderPath = node.path;
        }else
        {
            fileID = node.fileID;
        }

        // Clearing these makes requests carry no question IDs and makes default selection come
        // from the node's shared groups.
        courseQuestionList = null;
        questionIDList.Clear();

        fileType = node.fileType;

        this.deleteCallback = deleteCallback;

        selectedQuestionsHolder.SetActive(false);
        settingsPanel.gameObject.SetActive(true);
        settingsPanel.SetData(nodeData, renameCallback, hidePopup, onDeleteCallback);

        refreshPlayers(false);
    }

    /// <summary>
    /// Existing rows are reused in order, extra rows come from PrefabHandler when there are more
    /// groups than rows, and rows beyond the group count are hidden. For example, with 5 rows and 3
    /// groups, rows 0-2 are refreshed and rows 3-4 hidden; with 3 rows and 5 groups, two rows are
    /// added.
    /// </summary>
    private void refreshPlayers(bool isQuestionList)
    {
        var allGroupsList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);
        int groupCount = allGroupsList.Count;
        int rowCount = groupsList.Count;
        int i = 0;
        for (; i < rowCount && i < groupCount; i++)
        {
            groupsList[i].SetData(allGroupsList[i], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX, selectGroupByDefault(allGroupsList[i].groupId, isQuestionList));
            // Reused and new rows are both forced to the same fixed width.
            ViewUtils.SetWidth(groupsList[i].transform, 620f);
        }

        int newRowsCount = groupCount - rowCount;

        if (newRowsCount > 0)
        {
            var prefabsList = PrefabHandler.Instance.getPrefabList<GroupSelectionRow>(newRowsCount, groupHolder);
            for (i = rowCount; i < groupCount; i++)
            {
                var row = prefabsList[i - rowCount];
                row.transform.SetParent(groupHolder, false);
                row.SetData(allGroupsList[i], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX, selectGroupByDefault(allGroupsList[i].groupId, isQuestionList));
                ViewUtils.SetWidth(row.transform, 620f);
                groupsList.Add(row);
            }
        }
        else
        {
            for (i = groupCount; i < rowCount; i++)
            {
                groupsList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// In question mode a group is checked only when every selected question already shares it, so
    /// an empty question list checks every group; in node mode the node's sharedGroups decides.
    /// </summary>
    private bool selectGroupByDefault(long groupID, bool isQuestionList)
    {
        if(isQuestionList)
        {
            foreach (var question in courseQuestionList)
            {
                if (!question.SharedGroups.Contains(groupID))
                {
                    return false;
                }
            }
        }else
        {
            return nodeData.sharedGroups.Contains(groupID);
        }

        return true;
    }

    private void onRowSelection(object selectedPlayer)
    {
        var playerGroup = (GroupSelectionRow)selectedPlayer;
        BaseMessage message;
        // IsSelected is read before it is flipped below, so an unchecked row means assign and a
        // checked row means unassign.
        if (!playerGroup.IsSelected)
        {
            message = new AssignCourseQuestionRequest() { fileID = fileID, fileType = fileType, folderPath = folderPath, idList = questionIDList, selectedGroupId = playerGroup.ChatGroup.groupId };
            assignCallback?.Invoke(playerGroup.ChatGroup.groupId);
        }
        else
        {
            message = new UnassignCourseQuestionRequest() { fileID = fileID, fileType = fileType, folderPath = folderPath, idList = questionIDList, selectedGroupId = playerGroup.ChatGroup.groupId };
            unassignCallback?.Invoke(playerGroup.ChatGroup.groupId);
        }

        MessageHandler.Instance.SendMessage(message);
        // The checkbox is toggled locally right after sending, without waiting for any reply.
        playerGroup.SelectGroup(!playerGroup.IsSelected);
    }

    /// <summary>
    /// Passed to the settings panel; the popup closes after the delete callback runs.
    /// </summary>
    private void onDeleteCallback()
    {
        deleteCallback?.Invoke();
        hidePopup();
    }
}
