using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Messages;
using CommonLib;
using TMPro;

/*****************
 * TaskHistoryRow is part for TaskHistory Popup which shows detail of each past task given to that perticular player
 ***************/
public class TaskHistoryRow : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI taskQuestion;
    [SerializeField]
    private List<Image> pawnList;
    [SerializeField]
    private GameObject boardView;
    

    private CoachingQuestionStatusResponse taskData = null;

    public void SetData(CoachingQuestionStatusResponse questionStatusResponse)
    {
        taskData = questionStatusResponse;
        taskQuestion.text = taskData.question.title;
    }

    public void OnRowDataClick()
    {
        AudioObject.Instance.PlayButtonClick();
    }
}
