/*
 * Shows a student's question list for a course file. SetData sets the header and starts a
 * coroutine that resets every row, fills the existing rows in order and clones the first row for
 * any extra questions. While it runs, a busy cursor is shown and a frame passes every 25 rows.
 */
using System.Collections;
using System.Collections.Generic;
using Messages;
using UnityEngine;

public class HomeWorkPopup : BasePopup
{
    [SerializeField]
    private List<StudentQuestionRow> questionList;

	public void SetData(StudentCourseQuestionListResponse listResponse)
    {
        HeaderText = listResponse.file.nodeName;
        StartCoroutine(LoadQuestionList(listResponse));
    }

    IEnumerator LoadQuestionList(StudentCourseQuestionListResponse listResponse)
    {
        PopupLayer.Instance.ShowBusyCursor(0f);
        yield return null;
        clearAll();
        if (listResponse.questionList != null)
        {
            int totalQuestions = listResponse.questionList.Count;
            int totalQuestionView = questionList.Count;
            // Example: 60 questions and 40 rows fill rows 0–39 here, then 20 new rows are cloned
            // below; with 10 questions, rows 10 onward stay hidden after clearAll.
            int min = totalQuestions < totalQuestionView ? totalQuestions : totalQuestionView;
            for (int i = 0; i < min; i++)
            {                
                questionList[i].SetData(listResponse.questionList[i]);
                if (i % 25 == 0)
                {
                    yield return null;
                }
            }

            for (int i = totalQuestionView; i < totalQuestions; i++)
            {
                // Needs at least one row in questionList to use as the template; clones join the
                // list and are reused on the next load.
                StudentQuestionRow qr = Instantiate(questionList[0]);
                qr.transform.SetParent(questionList[0].transform.parent, false);
                qr.SetData(listResponse.questionList[i]);
                questionList.Add(qr);
                if (i % 25 == 0)
                {
                    yield return null;
                }
            }
        }
        PopupLayer.Instance.HideBusyCursor();
    }

    private void clearAll()
    {
        int totalQuestions = questionList.Count;
        for (int i = 0; i < totalQuestions; i++)
        {
            questionList[i].ClearAll();
        }
    }
}
