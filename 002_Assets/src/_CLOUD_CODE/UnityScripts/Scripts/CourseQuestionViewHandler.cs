/*
 * Sets up the board for writing a course question: the timers are hidden, recording is on, and a
 * CourseQuestionCreationWindow takes the place of the notations view. BoardIsReady creates that
 * window and loads it from sceneLoadData, and recorded moves, square selection and append-question
 * calls are then forwarded to it.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;

public class CourseQuestionViewHandler : BaseGameViewHandler
{
	private CourseQuestionCreationWindow courseWindow;
    /// <summary>
    /// Portrait shows the individual background instead of the team one.
    /// </summary>
    public override void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        if (GlobalData.Instance.IsLandscape)
        {
            base.CreateBackground(teamGameBG, individualGameBG);
            return;
        }
        teamGameBG.SetActive(false);
        individualGameBG.SetActive(true);
    }

    public override void CreateBoardView()
    {
        base.CreateBoardView();

        if (GlobalData.Instance.IsLandscape)
        {
            Board.Instance.SetBoardPosition(topBG.localPosition.x, 90f);
        }
    }

	/// <summary>
	/// sceneLoadData must hold an "AddCourseQuestion" key, or the Dictionary indexer throws. A
	/// PGNLinkData loads an existing question, a FileStructureNode sets the target file before the
	/// type choice, and any other value goes straight to the type choice.
	/// </summary>
	public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;

        courseWindow = PrefabHandler.Instance.getNewPrefab<CourseQuestionCreationWindow>(layer2.transform);

        if (sceneLoadData["AddCourseQuestion"] is PGNLinkData)
        {
            LoadQuestionData((PGNLinkData)sceneLoadData["AddCourseQuestion"]); 
        }
        else if (sceneLoadData["AddCourseQuestion"] is FileStructureNode)
        {
            courseWindow.SavingInAFile((FileStructureNode)sceneLoadData["AddCourseQuestion"]);
            courseWindow.OnQuestionTypeClick(false);
        }
        else
        {
            courseWindow.OnQuestionTypeClick(false);
        }
        
        // In portrait the panel is resized once now and again whenever free movement is toggled.
        if(!GlobalData.Instance.IsLandscape)
        {
            Board.Instance.FreeMovementToggleCallback = delegate
            {
                setPanelSize();
            };
            setPanelSize();
        }
    }

    public void LoadQuestionData(PGNLinkData question)
    {
        courseWindow. LoadQuestionData(question, true);
    }

    private void setPanelSize()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            // The panel is 150 units taller with free movement off: the height minus (75 + top
            // height) when it is on, and minus (-75 + top height) when it is off.
            float panelSize = GameConstants.TOTAL_SCREEN_HEIGHT - ((Board.Instance.FreeMovement ? 75 : -75) + GameTableController.Instance.TopBG.sizeDelta.y);
            courseWindow.SetPanelSize(panelSize);
        }
    }

    public override void CreateNotationsView()
    {
        // Don't create the notations view for Course
    }

    public override void AppendCourseQuestion(long fileID)
    {
        base.AppendCourseQuestion(fileID);
        courseWindow.AppendCourseQuestion(fileID);
    }

    public override void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        base.OnAppendCourseQuestionResponse(response);
        courseWindow.OnAppendCourseQuestionResponse(response);
    }

    /// <summary>
    /// Returns to scene 3 with the window's current file ID under "CourseListPopup" instead of
    /// opening the base menu popup.
    /// </summary>
    public override void OnBackButtonClicked()
    {
        Dictionary<string, object> loadData = new Dictionary<string, object>();
        loadData.Add("CourseListPopup", this.courseWindow.CurrentFileID);
        Scene0Controller.SwitchScene(3, loadData);
    }

    public override void RecordMove(List<string[]> recordList)
    {
        courseWindow.RecordMove(recordList);
    }

    public override void AutoStopMovePlay()
    {
        courseWindow.AutoStopMovePlay();
    }

    /// <summary>
    /// The null check covers calls that arrive before BoardIsReady has created the window.
    /// </summary>
    public override void OnSelectedSquareChange(Square square)
    {
        if(courseWindow != null)
        {
            courseWindow.OnSelectedSquareChange(square);
        }
    }


}
