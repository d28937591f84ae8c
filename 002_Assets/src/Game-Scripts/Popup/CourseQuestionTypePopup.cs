/*
 * Shows a picker for a course question type and a puzzle difficulty, both built from the stored
 * ABFeatures message. Awake creates one QuestionTypeView per type by cloning the template, and
 * sizes the popup from how many there are. SetSelected marks the current choice and stores a
 * callback. Picking a type selects it and closes the popup, and hidePopup runs the callback before
 * the actual close so the caller can read the Selected* properties.
 */
using System;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CourseQuestionTypePopup : BasePopup
{
    [SerializeField] private QuestionTypeView qTypeView;  
    [SerializeField] private SnapScroller difficultyScroller;
    
    private QuestionTypeView selectedQuestionView;
    private CommonLib.CommonUtils.GenericCallback selectCallback;

    private const int BASE_HEIGHT = 290;
    private const int INCREMENT = 70;

    protected override void Awake()
    {
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        
        // Scrolling the difficulty list updates SelectedDifficulty at once, without closing the
        // popup.
        difficultyScroller.SetData(abFeatures.puzzleDifficultyLevel,(selectedItem, selectedIndex) =>
        {
            SelectedDifficulty = selectedItem;
        }, null, 200);
        
        qTypeView.SetData(abFeatures.courseQuestionType[0], MessageDataConstants.CourseQuestionType.Theory, onQuestionTypeSelect);
        selectedQuestionView = qTypeView;
        int questionsMax = abFeatures.courseQuestionType.Count;
        for (int i = 1; i < questionsMax; i++)
        {
            QuestionTypeView temp = Instantiate(qTypeView);
            temp.transform.SetParent(qTypeView.transform.parent, false);
            // The list index is cast to CourseQuestionType, so the list order must follow the enum
            // order, with index 0 as Theory.
            temp.SetData(abFeatures.courseQuestionType[i], (MessageDataConstants.CourseQuestionType) i, onQuestionTypeSelect);
        }

        // Each type adds 70 to a base of 290, up to a limit of 1200. For example, 5 types give
        // 640, and 14 types would give 1270, which is capped at 1200.
        int height = BASE_HEIGHT + questionsMax * INCREMENT;
        height = height > 1200 ? 1200 : height;
        popupSize.y = height;

        base.Awake();
    }

    public void SetSelected(string selectedQuestion, string selectedDifficulty,
        CommonLib.CommonUtils.GenericCallback selectCallback)
    {
        this.selectCallback = selectCallback;
        SelectedDifficulty = selectedDifficulty;
        difficultyScroller.SelectValue(selectedDifficulty);
        Transform qTypeParent = qTypeView.transform.parent;
        int childCount = qTypeParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            QuestionTypeView qView = qTypeParent.GetChild(i).GetComponent<QuestionTypeView>();
            // Views are matched by display name, and only a matching view ends up selected. If no
            // name matches, the view from Awake or the last pick stays as selectedQuestionView.
            if (selectedQuestion.Equals(qView.QuestionTypeName))
            {
                selectedQuestionView = qView;
                selectedQuestionView.Selected = true;
            }
            else
            {
                qView.Selected = false;
            }
        }
    }

    private void onQuestionTypeSelect(object selected)
    {
        Transform qTypeParent = qTypeView.transform.parent;
        int childCount = qTypeParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            qTypeParent.GetChild(i).GetComponent<QuestionTypeView>().Selected = false;
        }
        selectedQuestionView = (QuestionTypeView) selected;
        selectedQuestionView.Selected = true;
        hidePopup();
    }

    /// <summary>
    /// The callback runs on every close, not only after a pick. The base hide is delayed by 0.1
    /// seconds through Scene0Controller.
    /// </summary>
    public override void hidePopup()
    {
        selectCallback?.Invoke();
        
        Scene0Controller.Instance.CallAfterDelay(0.1f,() =>
        {
            base.hidePopup();
        });
    }

    public Messages.MessageDataConstants.CourseQuestionType SelectedQuestionType => selectedQuestionView.QuestionType;
    public string SelectedQuestionName => selectedQuestionView.QuestionTypeName;
    
    public string SelectedDifficulty { get; private set; } = "";
}
