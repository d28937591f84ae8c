/*
 * Renders one node of a course file tree as a tile with its name, icon, question count, progress
 * mask and lock, and routes clicks back to the owner. SetData must run before the click handlers,
 * since they read the stored node and callbacks. For user type 1 the tile shows solved over
 * assigned and scales the knight mask's height by that ratio; other users see a total. Settings
 * opens one of two popups depending on the path, and both call renameNode or deleteNode, which
 * forward to the owner with this tile.
 */
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseBaseFile : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI nameText;

    [SerializeField]
    private Image normalIcon;

    [SerializeField]
    private Image courseIcon;

    [SerializeField]
    private GameObject settingsIcon;

    [SerializeField]
    private GameObject lockIcon;

    [SerializeField]
    private TextMeshProUGUI questionCountText;

    [SerializeField]
    private Image knightMask;

    [SerializeField]
    private RectTransform knightSize;

    protected Messages.FileStructureNode nodeData;

    private CommonUtils.GenericCallbackWithData selectCallback;

    private RenameCallback renameCallback;
    private DeleteCallback deleteCallback;

    public void SetData(Messages.FileStructureNode node, bool showSettings, int index, CommonUtils.GenericCallbackWithData selectCallback, RenameCallback renameCallback, DeleteCallback deleteCallback)
    {
        gameObject.SetActive(true);
        transform.SetSiblingIndex(index);
        this.selectCallback = selectCallback;

        nodeData = node;
        nameText.text = node.nodeName;
        this.renameCallback = renameCallback;
        this.deleteCallback = deleteCallback;

        // A fileType 0 node gets the course icon only when its path is exactly "0"; other file
        // types get it when the path starts with '0'. For example, path "01" shows the normal icon
        // with fileType 0 and the course icon with fileType 1.
        if ((node.fileType == 0 && node.path.Equals("0"))
            || (node.fileType != 0 && node.path[0] == '0'))
        {
            normalIcon.gameObject.SetActive(false);
            courseIcon.gameObject.SetActive(true);
        }
        else
        {
            normalIcon.gameObject.SetActive(true);
            courseIcon.gameObject.SetActive(false);
        }

        // OnSettingsClick checks the user type again before opening anything.
        settingsIcon.SetActive(showSettings && !node.isLocked && node.editable && PlayerInfo.Instance.userType > 1);
        // Locked nodes are greyed to 0.75 on both icons.
        normalIcon.color = courseIcon.color = node.isLocked ? new Color(0.75f, 0.75f, 0.75f) : new Color(1, 1, 1);
        lockIcon.SetActive(false);

        Vector2 knightMaskSize = knightSize.sizeDelta;

        if (PlayerInfo.Instance.userType == 1)
        {
            questionCountText.text = node.questionsSolved + " / " + node.questionsAssigned;
            // With no assigned questions the progress mask collapses to height 0. The lock shows
            // only for fileType 1, and while it shows ClickedOnMe ignores clicks.
            if (node.questionsAssigned <= 0)
            {
                lockIcon.SetActive(node.fileType == 1);
                knightMaskSize.y = 0;
            }
            else
            {
                lockIcon.SetActive(false);
                // Multiplying by 1f avoids integer division. For example, 3 solved of 4 assigned
                // with a full height of 100 gives 75.
                knightMaskSize.y *= node.questionsSolved / (node.questionsAssigned * 1f);
            }
        }
        else
        {
            questionCountText.text = "Total : " + node.totalQuestions.ToString();
        }


        knightMask.rectTransform.sizeDelta = knightMaskSize;
    }

    public void OnSettingsClick()
    {
        if (PlayerInfo.Instance.userType > 1)
        {
            AudioObject.Instance.PlayButtonClick();
            // Paths not starting with '0' open the folder settings panel, and the rest open the
            // course assign popup.
            if (nodeData.path[0] != '0')
            {
                var settingsWindow = PrefabHandler.Instance.getSingleTonPrefabs<CourseFolderSettingsPanel>(PopupLayer.Instance.Layer2);
                settingsWindow.SetData(nodeData, renameNode, deleteNode);
                settingsWindow.showPopup();
            }
            else
            {
                var assignCoursePopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup>(PopupLayer.Instance.Layer2);
                assignCoursePopup.SetData(nodeData, renameNode, deleteNode);
                assignCoursePopup.showPopup();
            }
        }
    }

    private void renameNode(object newName)
    {
        // The popup passes the new name as an object, and ToString turns it back into the string
        // the owner expects.
        renameCallback?.Invoke(this, newName.ToString());
    }

    private void deleteNode()
    {
        deleteCallback?.Invoke(this);
    }

    public void OnEditClick()
    {

    }

    public void ClickedOnMe()
    {
        // A locked tile gives no sound and no selection.
        if (selectCallback != null && !lockIcon.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            selectCallback(nodeData);
        }
    }

    public Messages.FileStructureNode Data
    {
        get
        {
            return nodeData;
        }
    }

    public delegate void RenameCallback(CourseBaseFile courseBaseFile, string newName);
    public delegate void DeleteCallback(CourseBaseFile courseBaseFile);
}
