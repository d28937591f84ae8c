/*
 * Fills one student row of the course dashboard with name, score, a highlight when the row belongs
 * to the current player, and a progress bar of solved over assigned questions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using CommonLib;
using Messages;

public class DashboardStudentView : MonoBehaviour
{
    [SerializeField]
    private GameObject isMyBG;
    [SerializeField]
    private TextMeshProUGUI studentName;
    [SerializeField]
    private TextMeshProUGUI scoreText;
    [SerializeField]
    private TextMeshProUGUI percentCoveredText;
    [SerializeField]
    private Image percentCoveredImage;
    private DashboardPlayerCourse playerData;
    
    public void SetData(DashboardPlayerCourse playerData, int questionsAssigned)
    {
        this.playerData = playerData;
        isMyBG.SetActive(this.playerData.playerId == PlayerInfo.Instance.playerId);
        studentName.text = this.playerData.name;
        scoreText.text = "Score : " + this.playerData.myScore;
        // With 3 of 4 solved the fill is 0.75 and the text '75%'. The int cast truncates, so 2 of
        // 3 shows 66%, and zero assigned gives 0 instead of dividing by zero.
        float fillAmount = questionsAssigned > 0 ? (this.playerData.questionsSolved * 1.0f) / (questionsAssigned ) : 0;
        percentCoveredImage.fillAmount = fillAmount;
        percentCoveredText.text = ((int)(fillAmount * 100)) + "%";
        gameObject.SetActive(true);
    }

    public void SetDashboardView(CourseDashboardPopup.DashboardView view)
    {
        ViewUtils.SetWidth(transform, view == CourseDashboardPopup.DashboardView.FileDetailedDashboard ? 580 : 300);
    }
}
