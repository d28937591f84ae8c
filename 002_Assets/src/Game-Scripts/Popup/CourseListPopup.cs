/*
 * Shows a navigable tree of course folders and files in a grid, with a clickable breadcrumb path,
 * and turns user actions into add, rename, delete and question-list requests. SetData builds the
 * tree from a flat node list by matching each node's path against its parent's path, and
 * ShowFolders walks that tree to the requested path before createView draws it. Each node's path
 * is its parent's path plus one character, and the popup keeps currentPath and displayLevel
 * pointing at the level on screen. Server responses (OnAddNewNodeResponse, OnUpdateNodeResponse,
 * OnDeleteNodeResponse) change the local tree only after a request is answered, then redraw the
 * current level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseListPopup : BasePopup
{
    /// <summary>
    /// Root of the tree. A folder maps to a nested SortedDictionary of its children, and a file
    /// maps to its own node. Keys are ordered by FolderComparer, which compares type and then name,
    /// not path.
    /// </summary>
    protected SortedDictionary<Messages.FileStructureNode, object> folderStructure =
        new SortedDictionary<Messages.FileStructureNode, object>(new FolderComparer());

    protected string currentPath = "";
    protected string pathName = "";

    [SerializeField] private OpenHyperlinks pathList;
    [SerializeField] protected GameObject backButton;
    [SerializeField] private List<CourseFile> fileList;
    [SerializeField] private List<CourseFolder> folderList;
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private GameObject newFolderButton;
    [SerializeField] private GameObject newFileButton;
    [SerializeField] private GameObject newQuestionButton;
    [SerializeField] private GameObject saveHereButton;
    [SerializeField] private GameObject plusButton;
    [SerializeField] private GameObject progressButton;
    [SerializeField] private Text saveButtonText;

    /// <summary>
    /// The level drawn last. New nodes are added here, names are checked against it, and the next
    /// free path character is picked from it.
    /// </summary>
    protected Messages.FileStructureNode movingNode;
    /// <summary>
    /// The folder currently opened, set by iterateIntoFolders. It is null at the root or when no
    /// folder matches.
    /// </summary>
    protected Messages.FileStructureNode parentNode = null;
    protected SortedDictionary<Messages.FileStructureNode, object> displayLevel;
    
    private Messages.MessageDataConstants.DBFileType popupOpenType;
    private bool isOnlineCoaching = false;
    
    /// <summary>
    /// Portrait layouts centre the grid, and landscape layouts align it to the left.
    /// </summary>
    private void Start()
    {
        if (gridLayout != null)
        {
            if (GlobalData.Instance.IsLandscape)
            {
                gridLayout.childAlignment = TextAnchor.UpperLeft;
            }
            else
            {
                gridLayout.childAlignment = TextAnchor.UpperCenter;
            }
        }
        
        // Set Header to "My Database" for Teacher, "My Course" for Student
        HeaderText = CommonLib.PlayerInfo.Instance.userType > 1 ? "My Database" : "My Course";
    }

    /// <summary>
    /// Sets which actions the popup offers for this open mode. Online coaching hides every create
    /// or save button. userType 1 hides save and new-folder, and also hides the file, question and
    /// plus buttons unless the popup is a MoveCourseListNodePopup. Other users get save and
    /// new-folder only when the value is above zero, and the progress button depends on parentNode,
    /// so it reflects the last ShowFolders call.
    /// </summary>
    public Messages.MessageDataConstants.DBFileType PopupOpenType
    {
        set
        {
            popupOpenType = value;
            isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
            
            if (isOnlineCoaching)
            {
                saveHereButton.SetActive(false);
                newFolderButton.SetActive(false);
                newFileButton.SetActive(false);
                newQuestionButton.SetActive(false);
                plusButton.SetActive(false);
            }
            else
            {
                if (CommonLib.PlayerInfo.Instance.userType == 1)
                {
                    saveHereButton.SetActive(false);
                    newFolderButton.SetActive(false);
                    if (!(this is MoveCourseListNodePopup))
                    {
                        newFileButton.SetActive(false);
                        newQuestionButton.SetActive(false);
                        plusButton.SetActive(false);
                    }
                }
                else
                {
                    saveHereButton.SetActive(value > 0);
                    newFolderButton.SetActive(value > 0);
                    if (!(this is MoveCourseListNodePopup || this is CourseDashboardPopup))
                    {
                        plusButton.SetActive(value == MessageDataConstants.DBFileType.Folder);
                        newFileButton.SetActive(false);
                        newQuestionButton.SetActive(false);
                        
                        progressButton.SetActive(parentNode != null && parentNode.path.Length > 0 &&
                            parentNode.path[0] == '0');
                    }
                }    
            }
        }
    
    }

    /// <summary>
    /// A live update removes only the top-level node whose path is "0" and rebuilds into the
    /// existing tree, so the user stays on currentPath. A full load builds the tree and opens the
    /// root.
    /// </summary>
    public void SetData(Messages.MyDBStructureResponse dBStructureResponse)
    {
        if (dBStructureResponse.isLiveUpdate)
        {
            foreach (var node in folderStructure.Keys)
            {
                if (node.path.Equals("0"))
                {
                    folderStructure.Remove(node);
                    // The break leaves the foreach right after Remove, so the modified dictionary
                    // is not enumerated again.
                    break;
                }
            }
            setFolderStructure(dBStructureResponse, folderStructure, "");
            ShowFolders(currentPath);
        }
        else
        {
            setFolderStructure(dBStructureResponse, folderStructure, "");
            ShowFolders("");    
        }
    }

    public void OnQuestionSolved(long fileID)
    {
        addOneSolvedQuestion(fileID, folderStructure);
    }

    /// <summary>
    /// Searches the tree depth-first for the file node with this fileID, adds one to its solved
    /// count and redraws the current level. It returns true when the node is found at this level.
    /// </summary>
    private bool addOneSolvedQuestion(long fileID,
        SortedDictionary<Messages.FileStructureNode, object> folderLevel)
    {
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in folderLevel)
        {
            Messages.FileStructureNode node = data.Key;
            if (node.fileType == 0)
            {
                if (addOneSolvedQuestion(fileID, (SortedDictionary<Messages.FileStructureNode, object>) data.Value))
                {
                    break;
                }
            }
            else
            {
                if (node.fileID == fileID)
                {
                    node.questionsSolved ++;
                    ShowFolders(currentPath);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a copy with fresh dictionaries at every folder level, so callers can add or remove
    /// entries without changing this tree. The node objects themselves are still shared.
    /// </summary>
    public SortedDictionary<Messages.FileStructureNode, object> FolderStructure
    {
        get => cloneFolderStructure(folderStructure);
    }

    private SortedDictionary<Messages.FileStructureNode, object> cloneFolderStructure(
        SortedDictionary<Messages.FileStructureNode, object> originalStructure)
    {
        SortedDictionary<Messages.FileStructureNode, object> clonedFolder =
            new SortedDictionary<Messages.FileStructureNode, object>(new FolderComparer());
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in originalStructure)
        {
            if (data.Key.fileType == 0)
            {
                clonedFolder.Add(data.Key,
                    cloneFolderStructure((SortedDictionary<Messages.FileStructureNode, object>) data.Value));
            }
            else
            {
                clonedFolder.Add(data.Key, data.Value);
            }
        }
        return clonedFolder;
    }

    /// <summary>
    /// Moves each node whose path minus its last character equals parentPath from the flat list
    /// into structure, recursing so folders fill with their own children. Matched entries are
    /// removed from the list, which is why j does not advance after a match and jMax is refreshed.
    /// For example, with parentPath "0", nodes "0A" and "03" are placed here and "0A5" is placed
    /// while recursing into "0A". A node whose type and name equal a sibling's compares equal under
    /// FolderComparer, so Add throws, the error is logged and that node is dropped.
    /// </summary>
    private void setFolderStructure(Messages.MyDBStructureResponse dBStructureResponse, 
        SortedDictionary<Messages.FileStructureNode, object> structure, string parentPath)
    {
        for (int i = 0; i < "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$".Length; i++)
        {
            int j = 0;
            int jMax = dBStructureResponse.fileList.Count;
            while (j < jMax)
            {
                Messages.FileStructureNode fileStructureNode = dBStructureResponse.fileList[j];
                if (fileStructureNode.path.Substring(0, fileStructureNode.path.Length - 1).Equals(parentPath))
                {
                    dBStructureResponse.fileList.RemoveAt(j);
                    try
                    {
                        if (fileStructureNode.fileType == 0)
                        {
                            SortedDictionary<Messages.FileStructureNode, object> childFolders =
                                new SortedDictionary<Messages.FileStructureNode, object>(new FolderComparer());
                            structure.Add(fileStructureNode, childFolders);
                            setFolderStructure(dBStructureResponse, childFolders, fileStructureNode.path);
                        }
                        else
                        {
                            structure.Add(fileStructureNode, fileStructureNode);
                        }   
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);
                    }
                    jMax = dBStructureResponse.fileList.Count;
                }
                else
                {
                    j++;
                }    
            }
        }
    }

    /// <summary>
    /// Folders open in place. Files send a question-list request during online coaching, open the
    /// PGN list in File mode, are appended to the game table in CourseQuestion mode when a
    /// GameTableController is active, and otherwise send a question-list request.
    /// </summary>
    protected virtual void onNodeClick(object data)
    {
        Messages.FileStructureNode node = (Messages.FileStructureNode) data;
        if (node.fileType == 0)
        {
            ShowFolders(node.path);
        }
        else if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching)
        {
            BaseController.Instance.SendCourseQuestionListRequest(node.fileID);
        }
        else if (popupOpenType == MessageDataConstants.DBFileType.File)
        {
            PGNListPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(null);
            popup.StorePGNList(node.fileID, true);
        }
        else
        {
            if (popupOpenType == MessageDataConstants.DBFileType.CourseQuestion)
            {
                if (BaseController.Instance is GameTableController)
                {
                    GameTableController.Instance.AppendCourseQuestion(node.fileID);
                }
            }
            else
            {
                BaseController.Instance.SendCourseQuestionListRequest(node.fileID);    
            }
        }
    }

    /// <summary>
    /// userType 1 treats an empty path as "0", so its root is the "0" folder. If the path is not
    /// found in the tree, the root is shown instead, for example after the opened folder was
    /// deleted.
    /// </summary>
    public virtual void ShowFolders(string parentPath)
    {
        pathName = "";
        parentNode = null;
        if (CommonLib.PlayerInfo.Instance.userType == 1 && parentPath.Length == 0)
        {
            parentPath = "0";
        }

        if (!iterateIntoFolders(parentPath, folderStructure))
        {
            iterateIntoFolders("", folderStructure);
        }
        HeaderText = parentNode == null ? "My Database" : parentNode.nodeName;
        progressButton.SetActive(parentNode != null && parentNode.path.Length > 0 &&
            parentNode.path[0] == '0');
    }

    /// <summary>
    /// Walks down the tree by path prefix and builds the breadcrumb as it goes. For "0A3", folder
    /// "0" and then "0A" each add a link tagged with their path, and folder "0A3" matches exactly,
    /// so it becomes parentNode, adds a plain "/ name" entry and is drawn. An empty path draws the
    /// given level with breadcrumb "/". It returns false when no folder on the path matches.
    /// </summary>
    private bool iterateIntoFolders(string parentPath, SortedDictionary<Messages.FileStructureNode, object> currentLevel)
    {
        if (parentPath == null || parentPath.Length == 0)
        {
            pathName = "/";
            createView(parentPath, currentLevel);
            return true;
        }
        
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in currentLevel)
        {
            if (data.Value is SortedDictionary<Messages.FileStructureNode, object>)
            {
                Messages.FileStructureNode node = data.Key;
                if (parentPath.Equals(node.path))
                {
                    parentNode = node;
                    pathName = pathName + "/ " + node.nodeName;
                    createView(parentPath, (SortedDictionary<Messages.FileStructureNode, object>) data.Value);
                    return true;
                }

                if (parentPath.IndexOf(node.path, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    pathName = pathName + "/" + "<link=\"" + node.path + "\">" +
                               " " + node.nodeName + " " + "</link>";
                    return iterateIntoFolders(parentPath, (SortedDictionary<Messages.FileStructureNode, object>) data.Value);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The link ID of each breadcrumb entry is a folder path, so clicking an entry reopens that
    /// folder.
    /// </summary>
    protected void setPathName()
    {
        pathList.SetData( pathName, linkInfo =>
            {
                ShowFolders(linkInfo.GetLinkID());
            });
    }
    
    /// <summary>
    /// Draws one level by reusing pooled folder and file views. When the pool runs short, it clones
    /// element 0 of that pool and keeps the clone in the list, so each pool needs at least one
    /// view. The back button needs a path longer than the user's root, which is 1 character ("0")
    /// for userType 1 and 0 characters otherwise.
    /// </summary>
    private void createView(string parentPath,
        SortedDictionary<Messages.FileStructureNode, object> currentLevel)
    {
        clearAllView();
        setPathName();
        backButton.SetActive(parentPath != null && parentPath.Length > (CommonLib.PlayerInfo.Instance.userType == 1 ? 1 : 0));
        currentPath = parentPath;
        displayLevel = currentLevel;

        int foldersInList = folderList.Count;
        int filesInList = fileList.Count;

        int currentFolder = 0;
        int currentFile = 0;
        int currentCount = 0;
        
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in currentLevel)
        {
            Messages.FileStructureNode node = data.Key;
            CourseBaseFile courseFile;
            if (node.fileType == 0)
            {
                if (currentFolder < foldersInList)
                {
                    courseFile = folderList[currentFolder];
                }
                else
                {
                    courseFile = Instantiate(folderList[0], folderList[0].transform.parent);
                    folderList.Add((CourseFolder) courseFile);
                }

                // Folder totals are recomputed from their subtree on every draw and stored on the
                // folder node, so solved counts changed by OnQuestionSolved show up after a
                // redraw.
                List<long>[] nodeQuestionData = getNodeQuestionData((SortedDictionary<Messages.FileStructureNode, object>)data.Value);
                node.totalQuestions = (int)nodeQuestionData[0][0];
                node.questionsAssigned = (int)nodeQuestionData[0][1];
                node.questionsSolved = (int)nodeQuestionData[0][2];
                node.sharedGroups = nodeQuestionData[1];
                
                currentFolder++;
            }
            else
            {
                if (currentFile < filesInList)
                {
                    courseFile = fileList[currentFile];
                }
                else
                {
                    courseFile = Instantiate(fileList[0], fileList[0].transform.parent);
                    fileList.Add((CourseFile) courseFile);
                }
                currentFile++;
            }
            // Rename and delete are offered only outside online coaching and not in the move or
            // dashboard subclasses. currentCount gives each view its position in the level.
            courseFile.SetData(node, !isOnlineCoaching && !(this is MoveCourseListNodePopup || this is CourseDashboardPopup),
                currentCount++, onNodeClick, renameCallback, deleteCallback);
        }
    }

    /// <summary>
    /// Returns two lists: element 0 holds {total, assigned, solved} summed over every file below
    /// this folder, and element 1 holds the groups shared by all direct children. The first child's
    /// groups are copied, and each later child removes groups it lacks. For example, children with
    /// groups {1,2} and {2,3} give {2}. Child folders get their own shared groups written before
    /// they are intersected. An empty folder gives zeros and an empty list.
    /// </summary>
    private List<long>[] getNodeQuestionData(
        SortedDictionary<Messages.FileStructureNode, object> folderLevel)
    {
        List<long> sharedGroups = new List<long>();
        List<long>[] questionData = { new List<long> {0, 0, 0}, sharedGroups};
        bool firstFolder = false;
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in folderLevel)
        {
            Messages.FileStructureNode node = data.Key;
            if (node.fileType == 0)
            {
                List<long>[] childData = getNodeQuestionData((SortedDictionary<Messages.FileStructureNode, object>) data.Value);
                questionData[0][0] += childData[0][0];
                questionData[0][1] += childData[0][1];
                questionData[0][2] += childData[0][2];
                node.sharedGroups = childData[1];
            }
            else
            {
                questionData[0][0] += node.totalQuestions;
                questionData[0][1] += node.questionsAssigned;
                questionData[0][2] += node.questionsSolved;
            }

            if (!firstFolder)
            {
                foreach (long sharedGroup in node.sharedGroups)
                {
                    sharedGroups.Add(sharedGroup);
                }
            }
            else
            {
                int size = sharedGroups.Count;
                for (int i = 0; i < size; i++)
                {
                    // Stepping i and size back after RemoveAt keeps the next element from being
                    // skipped.
                    if (!node.sharedGroups.Contains(sharedGroups[i]))
                    {
                        sharedGroups.RemoveAt(i);
                        i--;
                        size--;
                    }
                }
            }

            firstFolder = true;
        }

        return questionData;
    }

    public void OnPlusButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        NewFileMenuPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<NewFileMenuPopup>(PopupLayer.Instance.Layer2);
        // The first argument is true when the current folder lies under the "0" root.
        popup.SetData(currentPath != null && currentPath.Length > 0 && currentPath[0] == '0',() =>
        {
            AddNewNode(MessageDataConstants.DBFileType.Folder);
        });
        popup.SlidePopup(0);
        popup.showPopup(0);
    }

    public void OnNewFolderClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AddNewNode(MessageDataConstants.DBFileType.Folder);
    }

    public void OnProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The dashboard receives a copy of the tree and the current path. PopupOpenType is set
        // after showPopup and before the data is passed.
        CourseDashboardPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<CourseDashboardPopup>(
            PopupLayer.Instance.Layer2);
        popup.showPopup();
        popup.PopupOpenType = MessageDataConstants.DBFileType.File;
        popup.SetDashboardData(FolderStructure, currentPath);
    }

    public void OnUploadPGNClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnUploadPGNClick(true);
    }

    public void OnAddQuestionClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OpenCourseQuestionCreator(null);
    }

    public virtual void OnSaveHereClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AddNewNode(MessageDataConstants.DBFileType.File);
    }

    /// <summary>
    /// The free path character is found before the name prompt, so a full folder shows the limit
    /// message instead of the prompt. The name is checked case-insensitively against the current
    /// level, which matches how FolderComparer compares names. The new node is only sent to the
    /// server here; it joins the tree in OnAddNewNodeResponse.
    /// </summary>
    public void AddNewNode(Messages.MessageDataConstants.DBFileType fileType)
    {
        string newNodePath = getNewNodePath();
        if (newNodePath.Length > 0)
        {
            string fileTypeString = fileType == 0 ? "Folder" : "File";
            string prevPopupName = "";
            if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            {
                prevPopupName = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(null).HeaderText;
            }
            InputPopup inputPopup = PrefabHandler.Instance.getSingleTonPrefabs<InputPopup>(
                PopupLayer.Instance.Layer2);
            inputPopup.SetData("New " + fileTypeString, "Enter the New " + fileTypeString + " Name", prevPopupName, "Save");
            inputPopup.SetCallback(() =>
            {
                foreach (KeyValuePair<FileStructureNode, object> data in displayLevel)
                {
                    string name = data.Key.nodeName;
                    if (inputPopup.InputValue.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                        popup.SetMessage("Name Exists", "'" + name + "' already exists. Please enter a different name.", "Okay");
                        popup.showPopup();
                        return;
                    }
                }
                
                FileStructureNode newNode = new FileStructureNode();
                newNode.childCount = 0;
                newNode.nodeName = inputPopup.InputValue;
                newNode.path = currentPath + newNodePath;
                newNode.fileType = (int) fileType;
            
                // Create New Node in DB
                AddNewNodeRequest newNodeRequest = new AddNewNodeRequest();
                newNodeRequest.newNode = newNode;
                MessageHandler.Instance.SendMessage(newNodeRequest);
                inputPopup.hidePopup();
            },inputPopup.hidePopup);
            inputPopup.showPopup();    
        }
    }

    /// <summary>
    /// Takes the 64-character alphabet, removes each sibling's last path character and returns the
    /// first one left. For example, siblings ending in '0', '1' and '3' give "2". With all 64
    /// characters used it shows a limit popup and returns "". A null displayLevel is replaced by an
    /// empty level, so the first node gets "0".
    /// </summary>
    protected string getNewNodePath()
    {
        if (displayLevel == null)
        {
            displayLevel = new SortedDictionary<Messages.FileStructureNode, object>(new FolderComparer());
        }
        string availablePath = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$";
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in displayLevel)
        {
            availablePath = availablePath.Replace(data.Key.path[data.Key.path.Length - 1] + "", "");
        }
        if (availablePath.Length > 0)
        {
            return availablePath[0] + "";
        }
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        popup.SetMessage(
            "Limit Reached",
            "You have reached the limit of creating files/folder in this directory. Please make space by deleting a few.", "Okay");
        popup.showPopup();
        
        return "";
    }

    /// <summary>
    /// ShowFolders on the new node's parent sets displayLevel to that level before the node is
    /// added, so the node is placed under its real parent even if the user has moved elsewhere. A
    /// folder gets an empty child dictionary, and a file maps to itself, as in setFolderStructure.
    /// </summary>
    public void OnAddNewNodeResponse(Messages.AddNewNodeResponse newNodeResponse)
    {
        ShowFolders(Utilities.GetParentPath(newNodeResponse.newNode.path));
        if (newNodeResponse.newNode.fileType == 0)
        {
            displayLevel.Add(newNodeResponse.newNode, new SortedDictionary<Messages.FileStructureNode, object>(new FolderComparer()));
        }
        else
        {
            displayLevel.Add(newNodeResponse.newNode, newNodeResponse.newNode);
        }
        createView(currentPath, displayLevel);
        
        Messages.MessageDataConstants.DBFileType fileType = (Messages.MessageDataConstants.DBFileType) newNodeResponse.newNode.fileType;
        if (fileType == Messages.MessageDataConstants.DBFileType.File && PrefabHandler.Instance.IsOpen<PGNListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(null).StorePGNList(newNodeResponse.newNode.fileID,
                true);
        }
    }
    
    /// <summary>
    /// The node is found by path anywhere in the tree. Only its name is updated here, and the
    /// current level is redrawn.
    /// </summary>
    public void OnUpdateNodeResponse(Messages.UpdateNodeResponse updateNodeResponse)
    {
        Messages.FileStructureNode node = getNodeFromPath(folderStructure, updateNodeResponse.node.path);
        if (node != null)
        {
            node.nodeName = updateNodeResponse.node.nodeName;
        }

        createView(currentPath, displayLevel);
    }

    public void OnDeleteNodeResponse(Messages.DeleteNodeResponse deleteNodeResponse)
    {
        // The node is looked up by path in the whole tree, but it is removed only from the level
        // on screen.
        displayLevel.Remove(getNodeFromPath(folderStructure, deleteNodeResponse.node.path));
        createView(currentPath, displayLevel);
    }
    
    /// <summary>
    /// Finds the old parent level and the target level, using the root for an empty path, and
    /// renames descendant paths when a folder moves. The value is read from the old level before
    /// the node is removed, so Add must come first. The dictionaries look nodes up by type and
    /// name, so changing the path does not affect the lookup. For example, moving folder "0A" to
    /// newPath "1" with nodePath "B" turns child "0A2" into "1B2".
    /// </summary>
    public void MoveNode(Messages.FileStructureNode movingNode, string newPath, string nodePath)
    {
        string parentPath = Utilities.GetParentPath(movingNode.path);

        SortedDictionary<Messages.FileStructureNode, object> originalParentPath;
        if (parentPath.Length == 0)
        {
            originalParentPath = folderStructure;
        }
        else
        {
            originalParentPath =
                (SortedDictionary<Messages.FileStructureNode, object>) getFolderLevelToMove(folderStructure, parentPath);
        }
        
        SortedDictionary<Messages.FileStructureNode, object> newLevel;
        if (newPath.Length == 0)
        {
            newLevel = folderStructure;
        }
        else
        {
            newLevel = (SortedDictionary<Messages.FileStructureNode, object>) getFolderLevelToMove(folderStructure, newPath);
        }

        if (movingNode.fileType == 0)
        {
            resetAllChildrenPath((SortedDictionary<Messages.FileStructureNode, object>) originalParentPath[movingNode],
                movingNode.path, newPath + nodePath);
        }

        movingNode.path = newPath + nodePath;
        newLevel.Add(movingNode, originalParentPath[movingNode]);
        originalParentPath.Remove(movingNode);
        ShowFolders(newPath);
    }

    /// <summary>
    /// Replaces the originalPath prefix of every descendant path with newPath. A file's value is
    /// usually the same object as its key, and ReferenceEquals stops that path from being rewritten
    /// twice.
    /// </summary>
    private void resetAllChildrenPath(SortedDictionary<Messages.FileStructureNode, object> folderLevel,
        string originalPath, string newPath)
    {
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in folderLevel)
        {
            data.Key.path = newPath + data.Key.path.Substring(originalPath.Length);
            if (data.Key.fileType == 0)
            {
                resetAllChildrenPath((SortedDictionary<Messages.FileStructureNode, object>) data.Value, originalPath, newPath);
            }
            else
            {
                Messages.FileStructureNode node = (Messages.FileStructureNode) data.Value;
                
                if (node != null && !ReferenceEquals(node, data.Key))
                    node.path = newPath + node.path.Substring(originalPath.Length);
            }
        }
    }

    /// <summary>
    /// Depth-first search by exact path that returns the matching entry's value, which is the child
    /// dictionary when the path names a folder.
    /// </summary>
    private object getFolderLevelToMove(
        SortedDictionary<Messages.FileStructureNode, object> folderLevel, string path)
    {
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in folderLevel)
        {
            if (data.Key.path.Equals(path))
            {
                return data.Value;
            }
            if (data.Key.fileType == 0)
            {
                object temp = getFolderLevelToMove((SortedDictionary<Messages.FileStructureNode, object>) data.Value, path);
                if (temp != null)
                {
                    return temp;
                }
            }
        }

        return null;
    }
    
    private Messages.FileStructureNode getNodeFromPath(
        SortedDictionary<Messages.FileStructureNode, object> folderLevel, string path)
    {
        foreach (KeyValuePair<Messages.FileStructureNode, object> data in folderLevel)
        {
            if (data.Key.path.Equals(path))
            {
                return data.Key;
            }
            if (data.Key.fileType == 0)
            {
                Messages.FileStructureNode temp = getNodeFromPath((SortedDictionary<Messages.FileStructureNode, object>) data.Value, path);
                if (temp != null)
                {
                    return temp;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Counts assigned minus solved questions under the top-level "0" folder, so 10 assigned and 4
    /// solved gives 6. It returns 0 when there is no such folder.
    /// </summary>
    public int UnsolvedQuestionsCount
    {
        get
        {
            foreach (KeyValuePair<Messages.FileStructureNode, object> data in folderStructure)
            {
                if (data.Key.path.Equals("0"))
                {
                    List<long>[] nodeQuestionData = getNodeQuestionData((SortedDictionary<Messages.FileStructureNode, object>)data.Value);
                    return (int)(nodeQuestionData[0][1] - nodeQuestionData[0][2]);
                }
            }
            return 0;
        }
    }
    
    public void OnBackClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Goes up one level. If the parent path cannot be found, ShowFolders falls back to the
        // root.
        ShowFolders(Utilities.GetParentPath(currentPath));
    }

    protected virtual void clearAllView()
    {
        int fileTypeMax = fileList.Count;

        for (int i = 0; i < fileTypeMax; i++)
        {
            fileList[i].gameObject.SetActive(false);
        }
            

        int folderTypeMax = folderList.Count;
        for (int i = 0; i < folderTypeMax; i++)
        {
            folderList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The key is removed before nodeName changes and added back afterwards, because FolderComparer
    /// orders by name and a renamed key would sit out of order. The request is sent with the name
    /// already changed locally.
    /// </summary>
    private void renameCallback(CourseBaseFile courseBaseFile, string newName)
    {
        Messages.FileStructureNode node = courseBaseFile.Data;
        object value = null;
        bool keyed = displayLevel != null && displayLevel.TryGetValue(node, out value) && displayLevel.Remove(node);
        node.nodeName = newName;
        if (keyed)
        {
            displayLevel[node] = value;
        }
        
        UpdateNodeRequest renameNodeRequest = new UpdateNodeRequest();
        renameNodeRequest.node = node;
        MessageHandler.Instance.SendMessage(renameNodeRequest);
    }

    /// <summary>
    /// Only sends the request; the node leaves the level when OnDeleteNodeResponse arrives.
    /// </summary>
    private void deleteCallback(CourseBaseFile courseBaseFile)
    {
        DeleteNodeRequest deleteNodeRequest = new DeleteNodeRequest();
        deleteNodeRequest.node = courseBaseFile.Data;
        MessageHandler.Instance.SendMessage(deleteNodeRequest);
    }

    /// <summary>
    /// Orders nodes by numeric fileType first and then by name, ignoring case. Two nodes of the
    /// same type whose names differ only in case are treated as the same key.
    /// </summary>
    private class FolderComparer : IComparer<Messages.FileStructureNode>
    {
        public int Compare(Messages.FileStructureNode fileNode1, Messages.FileStructureNode fileNode2)
        {
            if (fileNode1.fileType == fileNode2.fileType)
            {
                return String.Compare(fileNode1.nodeName, fileNode2.nodeName, StringComparison.OrdinalIgnoreCase);    
            }
            else
            {
                return fileNode1.fileType.CompareTo(fileNode2.fileType);
            }
        }
    }
}
