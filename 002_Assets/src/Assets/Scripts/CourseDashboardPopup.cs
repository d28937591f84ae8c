/*
 * Runs a course dashboard laid out as a grid, with students in a vertical header list, questions
 * or files in a horizontal header list, and one answer cell per student and column in the content
 * grid. Awake lays out the bottom bar for the current orientation and loads batches. Choosing a
 * batch or a tree node requests dashboard data, and the response handlers add up per-student
 * totals, sort the students and fill pooled views. handleDetailedViewCoroutine then restyles every
 * view and resizes the layout. The three scroll rects mirror one another through two guard flags.
 * Each view list keeps its first element as the template for any extra instances, and those
 * instances stay in the list.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CourseDashboardPopup : CourseListPopup
{
    [SerializeField]
    private RectTransform verticalScrollerSize;
    [SerializeField]
    private RectTransform contentScrollerPosition;
    [SerializeField]
    private RectTransform horizontalScrollerPosition;
    [SerializeField]
    private RectTransform horizontalScrollerViewPort;
    [SerializeField]
    private RectTransform folderPathHolder;

    [SerializeField]
    private TextMeshProUGUI totalStudentsText;
    [SerializeField]
    private TextMeshProUGUI totalQuestionsText;

    [SerializeField]
    private ScrollRect contentScroller;
    [SerializeField]
    private ScrollRect verticalScroller;
    [SerializeField]
    private ScrollRect horizontalScroller;

    [SerializeField]
    private HorizontalLayoutGroup horizontalLayoutGroup;
    [SerializeField]
    private GridLayoutGroup contentLayout;

    [SerializeField]
    private RectTransform topLeftPanel;

    [SerializeField]
    private List<DashboardStudentView> studentsListView;
    [SerializeField]
    private List<DashboardQuestionView> questionsListView;
    [SerializeField]
    private List<DashboardAnswerView> answerListView;

    [SerializeField]
    private QuestionBatchesView batchesSelector;

    [SerializeField]
    private GameObject bottomBar;
    [SerializeField]
    private GameObject detailedViewHolder;
    [SerializeField]
    private GameObject detailedViewCheckmark;
    [SerializeField]
    private TextMeshProUGUI detailedViewText;

    /// <summary>
    /// Fixed label positions used only in portrait. In landscape the labels are spaced from the
    /// bottom bar's width in Awake instead.
    /// </summary>
    private readonly Vector2 PORTRAIT_TT = new Vector2(135, 17.5f);
    private readonly Vector2 PORTRAIT_PT = new Vector2(-180, 17.5f);
    private readonly Vector2 PORTRAIT_WA = new Vector2(160, -17.5f);
    private readonly Vector2 PORTRAIT_UV = new Vector2(-150, -17.5f);

    [SerializeField]
    private RectTransform ttAbbrevation;
    [SerializeField]
    private RectTransform ptAbbrevation;
    [SerializeField]
    private RectTransform uvAbbrevation;
    [SerializeField]
    private RectTransform waAbbrevation;

    /// <summary>
    /// Student row of the signed-in player, found while filling rows; snapToMyPosition scrolls to
    /// it.
    /// </summary>
    private DashboardStudentView myView;

    /// <summary>
    /// Bottom bar heights per orientation; handleDetailedViewCoroutine also uses them to inset the
    /// scrollers above the bar.
    /// </summary>
    private const int PORTRAIT_BOTTOM_HEIGHT = 80;
    private const int LANDSCAPE_BOTTOM_HEIGHT = 60;

    protected override void Awake()
    {
        base.Awake();
        // In landscape the bar's width is split into five equal slots: four labels and then the
        // detailed-view toggle. For a width of 1000, each slot is 200 wide and the centres fall at
        // -400, -200, 0, 200 and 400.
        if (GlobalData.Instance.IsLandscape)
        {
            bottomBar.transform.SetHeight(LANDSCAPE_BOTTOM_HEIGHT);

            float totalWidth = ((RectTransform)bottomBar.transform).rect.width;
            float labelWidth = totalWidth / 5f;
            float startX = -totalWidth * 0.5f;

            float xPosition = startX + labelWidth * 0.5f;
            ptAbbrevation.SetPosition(xPosition);
            startX += labelWidth;
            xPosition = startX + labelWidth * 0.5f;
            ttAbbrevation.SetPosition(xPosition);
            startX += labelWidth;
            xPosition = startX + labelWidth * 0.5f;
            uvAbbrevation.SetPosition(xPosition);
            startX += labelWidth;
            xPosition = startX + labelWidth * 0.5f;
            waAbbrevation.SetPosition(xPosition);

            // startX still points at the fourth slot here, so adding one full slot plus half a
            // slot gives the centre of the fifth slot.
            xPosition = startX + labelWidth + labelWidth * 0.5f;
            detailedViewHolder.transform.SetPosition(xPosition);
            detailedViewHolder.SetActive(true);
            detailedViewCheckmark.SetActive(true);
        }
        else
        {
            bottomBar.transform.SetHeight(PORTRAIT_BOTTOM_HEIGHT);
            ttAbbrevation.SetPosition(PORTRAIT_TT);
            ptAbbrevation.SetPosition(PORTRAIT_PT);
            uvAbbrevation.SetPosition(PORTRAIT_UV);
            waAbbrevation.SetPosition(PORTRAIT_WA);
            detailedViewHolder.SetActive(false);
            detailedViewCheckmark.SetActive(false);
        }
        // Any batch pick refetches the dashboard for the current node, and the initial call below
        // styles the views before any data has arrived.
        List<ChatGroup> batches = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);
        batchesSelector.SetBatchList(batches, selectedData =>
        {
            requestDashboardData();
        });
        handleDetailedView();
    }

    /// <summary>
    /// Content scroll is copied to both headers. isContentScroll blocks the header callbacks that
    /// fire from these assignments, so they do not write the value back into the content.
    /// </summary>
    public void OnContentScroll(Vector2 scroll)
    {
        if (!isNonContentScroll)
        {
            isContentScroll = true;
            verticalScroller.verticalNormalizedPosition = scroll.y;
            horizontalScroller.horizontalNormalizedPosition = scroll.x;
            isContentScroll = false;
        }
    }
    /// <summary>
    /// Header scrolls move only their own axis of the content, and are ignored while the content
    /// itself is driving the headers.
    /// </summary>
    public void OnHorizontalScroll(Vector2 scroll)
    {
        if (!isContentScroll)
        {
            isNonContentScroll = true;
            contentScroller.horizontalNormalizedPosition = scroll.x;
            isNonContentScroll = false;
        }
    }
    public void OnVerticalScroll(Vector2 scroll)
    {
        if (!isContentScroll)
        {
            isNonContentScroll = true;
            contentScroller.verticalNormalizedPosition = scroll.y;
            isNonContentScroll = false;
        }
    }

    /// <summary>
    /// Scrolls the horizontal header so the signed-in player's row comes into view, once per data
    /// fill. shouldSnap is cleared even when there is no row to snap to.
    /// </summary>
    private void snapToMyPosition()
    {
        if (myView != null && shouldSnap)
        {
            RectTransform currentRect = (RectTransform)myView.transform;

            // Forces a layout pass first, because freshly filled rows may not have their final
            // positions yet.
            Canvas.ForceUpdateCanvases();
            Vector2 myViewposition = (Vector2)horizontalScroller.transform.InverseTransformPoint(currentRect.position);
            // The target is offset by one and a half row heights so the row does not sit against
            // the viewport edge.
            myViewposition.y += currentRect.sizeDelta.y * 1.5f;

            isContentScroll = false;
            // Marks the move as coming from outside the content, so scroll callbacks raised by it
            // do not feed back into the content scroller.
            isNonContentScroll = true;
            Vector2 newValue = (Vector2)horizontalScroller.transform.InverseTransformPoint(horizontalScrollerViewPort.position)
                - myViewposition;
            // Only the x offset is applied; the viewport keeps its current y.
            newValue.y = horizontalScrollerViewPort.localPosition.y;
            newValue.x -= horizontalScrollerPosition.rect.x * 0.5f;
            horizontalScrollerViewPort.anchoredPosition = newValue;
            isContentScroll = false;
            isNonContentScroll = false;
        }
        shouldSnap = false;
    }
    public void SetDashboardData(SortedDictionary<FileStructureNode, object> folderStructure, string initialFolderPath)
    {
        this.folderStructure = folderStructure;
        ShowFolders(initialFolderPath);
    }
    /// <summary>
    /// The views are restyled only on the first click or when the node type changes between folder
    /// and file. The coroutine waits one frame, so it reads the parentNode assigned below.
    /// </summary>
    protected override void onNodeClick(object data)
    {
        if(parentNode == null || parentNode.fileType != ((FileStructureNode)data).fileType)
        {
            handleDetailedView();
        }
        FileStructureNode node = (FileStructureNode)data;
        this.parentNode = node;
        requestDashboardData();
    }
    /// <summary>
    /// Shows the back button for any path longer than one character. With the button shown, the
    /// path label's left edge moves 100 units right; without it, the left inset mirrors the right
    /// one. The request that follows needs both a selected batch and a non-null parentNode.
    /// </summary>
    public override void ShowFolders(string parentPath)
    {
        base.ShowFolders(parentPath);

        backButton.SetActive(parentPath != null && parentPath.Length > 1);
        folderPathHolder.offsetMin = new Vector2(backButton.activeSelf ? 100 : -folderPathHolder.offsetMax.x, folderPathHolder.offsetMin.y);

        MessageHandler.Instance.SendMessage(new FolderDashboardRequest()
        {
            batchID = batchesSelector.SelectedBatch.groupId,
            folderPath = parentNode.path
        });
    }

    /// <summary>
    /// A fileType of 0 is treated as a folder and reloads the folder listing. Any other type is a
    /// single file, whose header and path are updated before its per-question data is requested.
    /// </summary>
    private void requestDashboardData()
    {
        if (parentNode != null)
        {
            if (parentNode.fileType == 0)
            {
                ShowFolders(parentNode.path);
            }
            else
            {
                HeaderText = parentNode.nodeName;
                currentPath = parentNode.path;
                pathName += "/" + parentNode.nodeName;
                setPathName();
                BaseController.Instance.SendFileDashboardRequest(batchesSelector.SelectedBatch.groupId, parentNode.fileID);
            }
        }
    }

    /// <summary>
    /// Builds one aggregate record per student across every question in the file. Scores are summed
    /// for every participation. A question counts as solved only if it was published to that
    /// student (publishTime &gt; 0) and the status is Submitted. Example: a student appears in 3
    /// questions, 2 of them published and both submitted, so questionsSolved is 2.
    /// </summary>
    public void OnFileDashboardResponse(FileDashboardResponse fileDashboard)
    {
        clearAllView();
        // Holds one aggregate per student, keyed by player id, plus one id-to-participation map
        // per question, kept in question order so that index i lines up with questionList[i].
        Dictionary<long, DashboardPlayerCourse> playerList = new Dictionary<long, DashboardPlayerCourse>();
        List<Dictionary<long, PlayerCourse>> questionsPlayerList = new List<Dictionary<long, PlayerCourse>>();
        int totalQuestions = 0;
        foreach (DashboardQuestion question in fileDashboard.questionList)
        {
            PlayerCourse currentOpponentPlayer;
            DashboardPlayerCourse currentPlayer;
            bool isQuestionPublished = false;
            Dictionary<long, PlayerCourse> questionPlayerList = new Dictionary<long, PlayerCourse>();
            for (int playerIndex = 0, length = question.participants.Count; playerIndex < length; playerIndex++)
            {
                currentOpponentPlayer = question.participants[playerIndex];
                // Dictionary.Add throws if the same player id appears twice within one question.
                questionPlayerList.Add(currentOpponentPlayer.playerId, currentOpponentPlayer);
                if (playerList.ContainsKey(currentOpponentPlayer.playerId))
                {
                    currentPlayer = playerList[currentOpponentPlayer.playerId];
                }
                else
                {
                    // The first participation seen supplies the student's identity fields; later
                    // ones only add to the counters.
                    currentPlayer = new DashboardPlayerCourse()
                    {
                        playerId = currentOpponentPlayer.playerId,
                        appNo = currentOpponentPlayer.appNo,
                        institutionIdList = currentOpponentPlayer.institutionIdList,
                        fbId = currentOpponentPlayer.fbId,
                        isCoach = currentOpponentPlayer.isCoach,
                        name = currentOpponentPlayer.name,
                        profilePicType = currentOpponentPlayer.profilePicType,
                        rating = currentOpponentPlayer.rating,
                        status = currentOpponentPlayer.status,
                    };
                    playerList.Add(currentOpponentPlayer.playerId, currentPlayer);
                }
                if (currentOpponentPlayer.publishTime > 0)
                {
                    isQuestionPublished = true;
                    if (currentOpponentPlayer.status == (int)MessageDataConstants.PlayerPuzzleStatus.Submitted)
                    {
                        currentPlayer.questionsSolved++;
                    }
                }
                currentPlayer.myScore += currentOpponentPlayer.myScore;
            }
            questionsPlayerList.Add(questionPlayerList);

            // Only questions published to at least one participant count toward the denominator
            // shown in the student rows. The header text below still shows every question.
            if (isQuestionPublished)
            {
                totalQuestions++;
            }
        }
        List<DashboardPlayerCourse> studentView = setStudentView(playerList, totalQuestions);

        // Reuses as many existing question views as possible, then clones the first view for the
        // rest, so the list must hold at least one template.
        int currrentQuestionSize = questionsListView.Count;
        int challengeSize = fileDashboard.questionList.Count;
        int length1 = currrentQuestionSize < challengeSize ? currrentQuestionSize : challengeSize;
        CourseScoreCalculation scoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
        for (int questionIndex = 0; questionIndex < length1; questionIndex++)
        {
            setFileDashboardView(questionsListView[questionIndex], fileDashboard.questionList[questionIndex], studentView, questionsPlayerList[questionIndex], scoreCalculation);
        }
        for (int challengeIndex = length1; challengeIndex < challengeSize; challengeIndex++)
        {
            DashboardQuestionView newQuestionView = Instantiate(questionsListView[0], questionsListView[0].transform.parent, false);
            questionsListView.Add(newQuestionView);
            setFileDashboardView(newQuestionView, fileDashboard.questionList[challengeIndex], studentView, questionsPlayerList[challengeIndex], scoreCalculation);
        }

        totalQuestionsText.text = "" + fileDashboard.questionList.Count;
        handleDetailedView();
    }

    /// <summary>
    /// Fills one question column: sets the board orientation, finds the rating rule for this
    /// question's type and difficulty, then gives every sorted student one answer cell so each
    /// column has the same cell count and stays aligned with the student rows.
    /// </summary>
    private void setFileDashboardView(DashboardQuestionView questionView, DashboardQuestion questionData, List<DashboardPlayerCourse> playerList, Dictionary<long, PlayerCourse> questionPlayerDictionary
        , CourseScoreCalculation scoreCalculation)
    {
        // For a FEN-style position (containing "/"), the second space-separated field is the side
        // to move, and "w" means the board is shown from White's side. Any other value, or a pgn
        // with no slash, defaults to White.
        bool isWhiteperspective = questionData.question.pgn != null && questionData.question.pgn.Contains("/") ? questionData.question.pgn.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[1].Equals("w") : true;
        questionView.SetData(questionData, isWhiteperspective);

        MessageDataConstants.CourseQuestionType type = (MessageDataConstants.CourseQuestionType)questionData.question.questionItem.type;
        PuzzleRatingCalculation puzzleRatingCalculation = null;
        // The first entry with a matching question type ends the search. If none of its rules has
        // a matching difficulty, puzzleRatingCalculation stays null and later entries are not
        // checked. scoreCalculation must be non-null.
        for (int index = 0, length = scoreCalculation.scoreCalculationList.Count; index < length; index++)
        {
            if (questionData.question.questionItem.type == scoreCalculation.scoreCalculationList[index].questionType)
            {
                List<PuzzleRatingCalculation> ratingCalculationList = scoreCalculation.scoreCalculationList[index].scoreCalculation;
                for (int scoreIndex = 0, scoreLength = ratingCalculationList.Count; scoreIndex < scoreLength; scoreIndex++)
                {
                    if (ratingCalculationList[scoreIndex].difficultyLevel == questionData.question.questionItem.difficulty)
                    {
                        puzzleRatingCalculation = ratingCalculationList[scoreIndex];
                        break;
                    }
                }
                break;
            }
        }

        foreach (DashboardPlayerCourse player in playerList)
        {
            DashboardAnswerView answerView = null;
            // A cell counts as free while it is inactive. clearAllView deactivates every cell,
            // which returns them all to the pool.
            foreach (DashboardAnswerView freeView in answerListView)
            {
                if(!freeView.gameObject.activeSelf)
                {
                    answerView = freeView;
                    break;
                }
            }
            if (answerView == null)
            {
                answerView = Instantiate(answerListView[0], answerListView[0].transform.parent, false);
                answerListView.Add(answerView);
            }
            PlayerCourse playerCourse;
            // Students who did not take part in this question get a placeholder with only their id
            // and name, so they still get a cell.
            if (!questionPlayerDictionary.TryGetValue(player.playerId, out playerCourse))
            {
                playerCourse = new PlayerCourse()
                {
                    playerId = player.playerId,
                    name = player.name
                };
            }
            answerView.SetData(playerCourse, puzzleRatingCalculation, isWhiteperspective, type);
        }
    }
    /// <summary>
    /// Aggregates each listed folder entry by matching displayLevel nodes to the server's file list
    /// by path, using only the first match for each node. totalQuestions adds up the node's own
    /// counts, while questionsAssigned adds up the server's counts and becomes the denominator in
    /// the student rows.
    /// </summary>
    public void OnFolderDashboardResponse(FolderDashboardResponse folderDashboard)
    {
        Dictionary<long, DashboardPlayerCourse> playerList = new Dictionary<long, DashboardPlayerCourse>();
        int questionsAssigned = 0;
        int totalQuestions = 0;
        foreach (KeyValuePair<FileStructureNode, object> keyValue in displayLevel)
        {
            foreach (DashboardFileNode fileNode in folderDashboard.fileList)
            {
                if (keyValue.Key.path.Equals(fileNode.path))
                {
                    totalQuestions += keyValue.Key.totalQuestions;
                    questionsAssigned += fileNode.questionsAssigned;
                    foreach (DashboardPlayerCourse player in fileNode.studentsList)
                    {
                        // The first file a student appears in copies the full record; later files
                        // only add questionsSolved and myScore.
                        if (!playerList.ContainsKey(player.playerId))
                        {
                            playerList.Add(player.playerId, new DashboardPlayerCourse()
                            {
                                playerId = player.playerId,
                                appNo = player.appNo,
                                fbId = player.fbId,
                                institutionIdList = player.institutionIdList,
                                isCoach = player.isCoach,
                                myScore = player.myScore,
                                name = player.name,
                                packageType = player.packageType,
                                profilePicType = player.profilePicType,
                                questionsSolved = player.questionsSolved,
                                rating = player.rating,
                                sessionId = player.sessionId,
                                status = player.status,
                                timeTaken = player.timeTaken
                            });
                        }
                        else
                        {
                            playerList[player.playerId].questionsSolved += player.questionsSolved;
                            playerList[player.playerId].myScore += player.myScore;
                        }
                    }
                    break;
                }
            }
        }
        List<DashboardPlayerCourse> studentView = setStudentView(playerList, questionsAssigned);
        // Second pass: for each matched file, one cell per sorted student, in the same order as
        // the rows.
        foreach (KeyValuePair<FileStructureNode, object> keyValue in displayLevel)
        {
            foreach (DashboardFileNode fileNode in folderDashboard.fileList)
            {
                if (keyValue.Key.path.Equals(fileNode.path))
                {
                    foreach (DashboardPlayerCourse player in studentView)
                    {
                        DashboardPlayerCourse playerInfo = null;
                        foreach (DashboardPlayerCourse checkPlayerInfo in fileNode.studentsList)
                        {
                            if (checkPlayerInfo.playerId == player.playerId)
                            {
                                playerInfo = checkPlayerInfo;
                                break;
                            }
                        }
                        // When a student has no entry for this file, the cell receives that
                        // student's aggregate record across all files.
                        if (playerInfo == null)
                        {
                            playerInfo = player;
                        }                            
                        DashboardAnswerView answerView = null;
                        foreach (DashboardAnswerView freeView in answerListView)
                        {
                            if (!freeView.gameObject.activeSelf)
                            {
                                answerView = freeView;
                                break;
                            }
                        }
                        if (answerView == null)
                        {
                            answerView = Instantiate(answerListView[0], answerListView[0].transform.parent, false);
                            answerListView.Add(answerView);
                        }
                        answerView.SetData(playerInfo, fileNode.questionsAssigned);
                    }
                    break;
                }
            }
        }

        totalQuestionsText.text = "" + totalQuestions;
        handleDetailedView();
    }

    /// <summary>
    /// Flattens the aggregates and sorts them, fills the pooled student rows, and returns the
    /// sorted list that the callers use to order answer cells. It also resets myView and requests a
    /// new snap for this fill.
    /// </summary>
    private List<DashboardPlayerCourse> setStudentView(Dictionary<long, DashboardPlayerCourse> playerDictionary, int questionsAssigned)
    {
        List<DashboardPlayerCourse> studentView = new List<DashboardPlayerCourse>();
        foreach (KeyValuePair<long, DashboardPlayerCourse> player in playerDictionary)
        {
            studentView.Add(player.Value);
        }
        studentView.Sort(dashboardPlayerComparer);
        myView = null;
        shouldSnap = true;
        int dashboardStudentSize = studentsListView.Count;
        int student1Size = studentView.Count;
        int length1 = student1Size < dashboardStudentSize ? student1Size : dashboardStudentSize;
        for (int studentIndex = 0; studentIndex < length1; studentIndex++)
        {
            studentsListView[studentIndex].SetData(studentView[studentIndex], questionsAssigned);
            if (studentView[studentIndex].playerId == PlayerInfo.Instance.playerId)
            {
                myView = studentsListView[studentIndex];
            }
        }
        for (int studentIndex = length1; studentIndex < student1Size; studentIndex++)
        {
            DashboardStudentView newStudentView = Instantiate(studentsListView[0], studentsListView[0].transform.parent, false);
            studentsListView.Add(newStudentView);
            newStudentView.SetData(studentView[studentIndex], questionsAssigned);
            if (studentView[studentIndex].playerId == PlayerInfo.Instance.playerId)
            {
                myView = newStudentView;
            }
        }
        // The grid's constraint count equals the student count, so each run of that many answer
        // cells, added one column at a time, fills one line of the grid.
        contentLayout.constraintCount = student1Size;

        totalStudentsText.text = "" + studentView.Count;
        return studentView;
    }
    /// <summary>
    /// Sorts by score, highest first, with ties broken by name using case-insensitive ordinal
    /// order. Example: Bo 40, al 40, Cy 55 sorts as Cy, al, Bo.
    /// </summary>
    private int dashboardPlayerComparer(DashboardPlayerCourse player1, DashboardPlayerCourse player2)
    {
        if (player1.myScore != player2.myScore)
        {
            return player2.myScore.CompareTo(player1.myScore);
        }
        return string.Compare(player1.name, player2.name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Flips the detailed flag, whose state is the checkmark's active state, then restyles. In
    /// portrait the checkmark is deactivated in Awake, so file views use the non-detailed style
    /// there.
    /// </summary>
    public void OnDetailedViewClick()
    {
        AudioObject.Instance.PlayButtonClick();
        detailedViewCheckmark.SetActive(!detailedViewCheckmark.activeSelf);
        handleDetailedView();
    }
    /// <summary>
    /// Handles only the Detailed view and Normal view
    /// </summary>
    private void handleDetailedView()
    {
        StartCoroutine(handleDetailedViewCoroutine());
    }
    /// <summary>
    /// Waits one frame first so the caller's state changes, such as a new parentNode or checkmark,
    /// are in place before the view mode is chosen.
    /// </summary>
    private IEnumerator handleDetailedViewCoroutine()
    {
        yield return null;
        PopupLayer.Instance.ShowBusyCursor();
        // Folder mode applies when no node is chosen or the node is a folder. Otherwise the
        // checkmark chooses between detailed and non-detailed file mode.
        DashboardView currentView = parentNode == null || parentNode.fileType == 0
            ? DashboardView.FolderDashboard : detailedViewCheckmark.activeSelf ? DashboardView.FileDetailedDashboard : DashboardView.FileNonDetailedDashboard;
        if (currentView == DashboardView.FolderDashboard)
        {
            bottomBar.SetActive(false);
            verticalScrollerSize.offsetMin = new Vector2(verticalScrollerSize.offsetMin.x, 30);
            contentScrollerPosition.offsetMin = new Vector2(contentScrollerPosition.offsetMin.x, 0);
        }
        else
        {
            bottomBar.SetActive(true);
            float height = GlobalData.Instance.IsLandscape ? LANDSCAPE_BOTTOM_HEIGHT : PORTRAIT_BOTTOM_HEIGHT;
            // In file mode the scrollers sit above the bar. In portrait this gives bottom insets
            // of 120 for the vertical scroller and 90 for the content.
            verticalScrollerSize.offsetMin = new Vector2(verticalScrollerSize.offsetMin.x, height + 40);
            contentScrollerPosition.offsetMin = new Vector2(contentScrollerPosition.offsetMin.x, height + 10);
        }
        // The index is shared across all three lists, and work pauses a frame whenever it is a
        // multiple of 25, including 0. With 60 students, the pauses come after student rows 0, 25
        // and 50, and the question views continue from index 60.
        int index = 0;
        foreach (DashboardStudentView dashboardStudentView in studentsListView)
        {
            dashboardStudentView.SetDashboardView(currentView);
            if ((index++) % 25 == 0)
            {
                yield return null;
            }
        }
        foreach (DashboardQuestionView dashboardQuestionView in questionsListView)
        {
            dashboardQuestionView.SetDashboardView(currentView);
            if ((index++) % 25 == 0)
            {
                yield return null;
            }
        }
        foreach (DashboardAnswerView dashboardAnswerView in answerListView)
        {
            dashboardAnswerView.SetDashboardView(currentView);
            if ((index++) % 25 == 0)
            {
                yield return null;
            }
        }
        // Detailed mode uses larger cells and a wider left panel; the content and horizontal
        // header offsets follow the new panel width.
        if (currentView == DashboardView.FileDetailedDashboard)
        {
            contentLayout.cellSize = new Vector2(580, 350);
            verticalScrollerSize.SetWidth(480);
            topLeftPanel.SetWidth(450);
            contentScrollerPosition.offsetMin = new Vector2(490, contentScrollerPosition.offsetMin.y);
            horizontalScrollerPosition.offsetMin = new Vector2(490, horizontalScrollerPosition.offsetMin.y);
        }
        else
        {
            contentLayout.cellSize = new Vector2(300, 270);
            verticalScrollerSize.SetWidth(295);
            topLeftPanel.SetWidth(255);
            contentScrollerPosition.offsetMin = new Vector2(305, contentScrollerPosition.offsetMin.y);
            horizontalScrollerPosition.offsetMin = new Vector2(305, horizontalScrollerPosition.offsetMin.y);
        }
        // After a short delay, toggling the layout groups forces them to rebuild, and the content
        // is then realigned to the header scroll positions.
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {   //Hack to set the last cell to the right position.
            horizontalLayoutGroup.enabled = false;
            horizontalLayoutGroup.enabled = true;
            contentLayout.enabled = false;
            contentLayout.enabled = true;
            contentScroller.verticalNormalizedPosition = verticalScroller.verticalNormalizedPosition;
            contentScroller.horizontalNormalizedPosition = horizontalScroller.horizontalNormalizedPosition;
        });
        // Snapping waits longer than the layout refresh so it measures rebuilt positions. The busy
        // cursor is hidden before either delayed call runs.
        if (shouldSnap)
        {
            Scene0Controller.Instance.CallAfterDelay(0.5f, () =>
            {
                snapToMyPosition();
            });
        }
        PopupLayer.Instance.HideBusyCursor();
    }

    /// <summary>
    /// Deactivates every pooled view and clears answer cells, which makes them all free for the
    /// inactive-cell search during the next fill.
    /// </summary>
    protected override void clearAllView()
    {
        base.clearAllView();
        foreach (DashboardStudentView studentView in studentsListView)
        {
            studentView.gameObject.SetActive(false);
        }
        foreach (DashboardQuestionView questionView in questionsListView)
        {
            questionView.gameObject.SetActive(false);
        }
        foreach (DashboardAnswerView answerView in answerListView)
        {
            answerView.ClearAll();
            answerView.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Set by setStudentView and cleared by snapToMyPosition, so each data fill snaps at most once.
    /// </summary>
    [NonSerialized]
    private bool shouldSnap;
    /// <summary>
    /// Guard flags that stop the content and header scroll callbacks from echoing each other's
    /// updates.
    /// </summary>
    [NonSerialized]
    private bool isContentScroll;
    [NonSerialized]
    private bool isNonContentScroll;

    /// <summary>
    /// View modes passed to every pooled view; handleDetailedViewCoroutine picks among the first
    /// three.
    /// </summary>
    public enum DashboardView
    {
        FolderDashboard,
        FileDetailedDashboard,
        FileNonDetailedDashboard,
        StudentWiseProgress
    }
}
