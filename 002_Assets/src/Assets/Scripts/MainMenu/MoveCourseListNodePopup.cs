/*
 * Popup for moving a course node to another folder. SetMoveData prunes the moving node from the
 * tree and shows the starting folder. OnSaveHereClick checks for a name clash, moves the node
 * through the singleton CourseListPopup and sends an UpdateNodeRequest.
 */
using System.Collections.Generic;

using UnityEngine;
using CommonLib;
using Messages;

public class MoveCourseListNodePopup : CourseListPopup
{
    public override void OnSaveHereClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string newName = getNewNodePath();
        if (newName.Length > 0)
        {
            foreach (KeyValuePair<FileStructureNode, object> kVPair in displayLevel)
            {
                string folderName = kVPair.Key.nodeName;
                // An entry in the shown folder whose name matches the moving node's name, ignoring
                // case, stops the move with a popup.
                if (movingNode.nodeName.Equals(folderName, System.StringComparison.OrdinalIgnoreCase))
                {
                    InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                    popup.SetMessage("Name Exists", "'" + folderName + "' already exists. Please enter a different name.", "Okay");
                    popup.showPopup(0);
                    return;
                }
            }

            CourseListPopup context = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>(null);
            // Captured before the path is overwritten so the request carries where the node was.
            string oldPath = movingNode.path;
            context.MoveNode(movingNode, currentPath, newName);

            // Plain concatenation: currentPath 'Docs/' and newName 'Intro' give 'Docs/Intro'.
            movingNode.path = currentPath + newName;
            UpdateNodeRequest updateMeta = new UpdateNodeRequest();
            updateMeta.oldPath = oldPath;
            updateMeta.node = movingNode;
            MessageHandler.Instance.SendMessage(updateMeta, true);
        }
    }

    public void SetMoveData(SortedDictionary<FileStructureNode, object> folderStructure, FileStructureNode movingNode,
        string initialFolderPath)
    {
        this.movingNode = movingNode;
        this.folderStructure = folderStructure;
        removeMovingNode(this.folderStructure);
        ShowFolders(initialFolderPath);
    }
    /// <summary>
    /// Depth-first search by exact path, recursing into folder values as nested dictionaries.
    /// Returning right after Remove stops enumeration before the changed dictionary is read again,
    /// which would throw.
    /// </summary>
    private bool removeMovingNode(SortedDictionary<FileStructureNode, object> structure)
    {
        foreach (KeyValuePair<FileStructureNode, object> kVPair in structure)
        {
            if (movingNode.path.Equals(kVPair.Key.path))
            {
                structure.Remove(kVPair.Key);
                return true;
            }
            else if (kVPair.Key.fileType == (int)MessageDataConstants.DBFileType.Folder &&
                removeMovingNode((SortedDictionary<FileStructureNode, object>)kVPair.Value))
            {
                return true;
            }
        }
        return false;

    }
}
