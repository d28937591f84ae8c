/*
 * Shows a video answer by switching to a full-screen background, hiding the elapsed time and
 * handing the first answer's moveNames to the board's video holder.
 */
using Messages;
using CommonLib;
using UnityEngine;

public class VideoAnswerWindow : CourseBaseAnswerWindow
{
    public override void SetCourseQuestion(CourseQuestion question)
    {
        base.SetCourseQuestion(question);
        GameTableController.Instance.SetSingleFullScreenBG();
        Board.Instance.HideTimeElapsed();
        Board.Instance.SetVideoHolder(question.answerList[0].moveNames, true);
    }
}
