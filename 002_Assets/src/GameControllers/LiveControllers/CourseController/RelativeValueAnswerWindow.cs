/*
 * Panel where the student types White's and Black's values, which are matched exactly as text
 * against the first answer's moveNames and moveNotations. Unlike the other panels, it reports a
 * wrong value as its own error message, so the generic wrong-answer text never appears.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class RelativeValueAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private InputField whiteValue;
    [SerializeField]
    private InputField blackValue;

    bool manualInputChange;
    void Awake()
    {
        // Setting InputField.text raises its change event; the flag keeps this reset from
        // triggering a live check through OnAnswerInput.
        manualInputChange = true;
        whiteValue.text = "";
        blackValue.text = "";
        manualInputChange = false;
    }

    public void OnAnswerInput()
    {
        if (!manualInputChange)
        {
            validateAnswerInput();
        }
    }

    protected override string checkForErrors()
    {
        if(whiteValue.text.Length == 0)
        {
            return "Please enter White's Value.";
        }

        if(blackValue.text.Length == 0)
        {
            return "Please enter Black's Value.";
        }

        if(isValidAnswer)
        {
            if(!whiteValue.text.Equals(currentQuestion.answerList[0].moveNames))
            {
                return "Invalid White's Value.\n\nTry Again!!";
            }

            if(!blackValue.text.Equals(currentQuestion.answerList[0].moveNotations))
            {
                return "Invalid Black's Value.\n\nTry Again!!";
            }
        }
        return "";
    }
            

    protected override List<CourseAnswerVariation> collectAnswer()
    {
        if(whiteValue.text.Length > 0 || blackValue.text.Length > 0)
        {
            CourseAnswerVariation answer = new CourseAnswerVariation();
            answer.moveNames = whiteValue.text;
            answer.moveNotations = blackValue.text;
            return new List<CourseAnswerVariation>() { answer };
        }
        // Null when both fields are empty, so the live check sends nothing.
        return null;
    }
}
