/*
 * Backs a folder settings panel with a name field and buttons, forwarding rename, move and delete
 * to the callbacks given in SetData. A rename is sent only when the edited text differs from the
 * node's name. A delete is sent only after a confirmation popup. Move opens a move popup fed with
 * the course list's folder structure and the node's parent path.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CourseFolderSettings : MonoBehaviour
{
    [SerializeField]
    private InputField courseName;

    private FileStructureNode nodeData;
    private CommonUtils.GenericCallbackWithData renameCallback;
    private CommonUtils.GenericCallback moveCallback;
    private CommonUtils.GenericCallback deleteCallback;

    public void SetData(FileStructureNode node, CommonUtils.GenericCallbackWithData renameCallback, CommonUtils.GenericCallback moveCallback, CommonUtils.GenericCallback deleteCallback)
    {
        nodeData = node;
        this.renameCallback = renameCallback;
        this.moveCallback= moveCallback;
        this.deleteCallback = deleteCallback;

        courseName.text = nodeData.nodeName;
    }

    public void OnEditEnd()
    {
        // Unchanged text sends nothing, so simply leaving the field does not trigger a rename.
        if (!courseName.text.Equals(nodeData.nodeName))
        {
            renameCallback?.Invoke(courseName.text);
        }
    }

    public void OnDeleteClick()
    {
        AudioObject.Instance.PlayButtonClick();
        var confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("Are you sure", "You will lose the data permanently");
        // Confirming runs the delete callback and then closes the popup; cancelling only closes
        // it.
        confirmationPopup.SetCallback(delegate ()
        {
            deleteCallback?.Invoke();
            confirmationPopup.hidePopup();
        }, confirmationPopup.hidePopup);

        confirmationPopup.showPopup();
    }

    public void OnMoveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string parentPath = Utilities.GetParentPath(nodeData.path);

        var currentFilePopup = PrefabHandler.Instance.getSingleTonPrefabs<MoveCourseListNodePopup>(PopupLayer.Instance.Layer2, true);
        currentFilePopup.showPopup();
        currentFilePopup.PopupOpenType = Messages.MessageDataConstants.DBFileType.File;
        var nodeList = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().FolderStructure;
        currentFilePopup.SetMoveData(nodeList, nodeData, parentPath);
        // The move popup is already open and filled by this point; in CourseFolderSettingsPanel
        // this callback closes the settings popup.
        moveCallback?.Invoke();
    }
}
