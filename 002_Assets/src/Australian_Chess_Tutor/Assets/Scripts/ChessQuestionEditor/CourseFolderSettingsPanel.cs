using Messages;
using UnityEngine;

/// <summary>
/// Popup wrapper that gives its own hidePopup to the embedded settings as the move callback and
/// closes itself after forwarding a delete.
/// </summary>
public class CourseFolderSettingsPanel : BasePopup
{
    [SerializeField]
    private CourseFolderSettings settingsPanel;

    private FileStructureNode nodeData;

    private CommonLib.CommonUtils.GenericCallback deleteCallback;

    public void SetData(FileStructureNode node, CommonLib.CommonUtils.GenericCallbackWithData renameCallback, CommonLib.CommonUtils.GenericCallback deleteCallback)
    {
        nodeData = node;
        this.deleteCallback = deleteCallback;
        settingsPanel.SetData(nodeData, renameCallback, hidePopup, onDeleteCallback);
    }

    private void onDeleteCallback()
    {
        deleteCallback?.Invoke();
        hidePopup();
    }


}
