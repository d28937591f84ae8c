/*
 * Fills the popup with the institution list from a stored socket response, reusing row views that
 * start with the serialized template and grow by cloning it. Each show hides every row, refills
 * the existing ones, clones for extra entries, then sizes the popup to the row count, capped.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class MyAcademyListPopup : BasePopup
{
    [SerializeField] private AcademyView academyView;

    private const int MAX_HEIGHT = 1206;
    private const int MIN_HEIGHT = 120;

    private List<AcademyView> academyList = new List<AcademyView>();

    protected override void Awake()
    {
        base.Awake();

        // The template itself is pool slot 0.
        academyList.Add(academyView);
    }

    public override void showPopup(float autoCloseInSeconds = 0f)
    {
        MyInstitutionsResponse message = GlobalData.Instance.GetStoredSocketMessage<MyInstitutionsResponse>();

        int messageListCount = message.institutionList.Count;
        int activeListCount = academyList.Count;
        // With 3 pooled rows and 5 entries, 3 are reused and 2 cloned; with 5 rows and 2 entries,
        // 3 stay hidden.
        int toProcess = messageListCount < activeListCount ? messageListCount : activeListCount;

        clearAll();

        for (int i = 0; i < toProcess; i++)
        {
            academyList[i].gameObject.SetActive(true);
            academyList[i].SetData(message.institutionList[i]);
        }

        for (int i = activeListCount; i < messageListCount; i++)
        {
            AcademyView academyViewObj = Instantiate(academyView);
            academyViewObj.SetData(message.institutionList[i]);
            // Passing false keeps the clone's local layout values.
            academyViewObj.transform.SetParent(academyView.transform.parent, false);
            academyList.Add(academyViewObj);
        }

        // Row height plus 10 spacing: 100-tall rows and 4 entries give 120 + 4 × 110 = 560.
        float height = academyView.transform.GetComponent<RectTransform>().sizeDelta.y + 10;
        int newHeight = (int)(MIN_HEIGHT + messageListCount * height);
        
        if (newHeight > MAX_HEIGHT)
        {
            newHeight = MAX_HEIGHT;
        }

        popupSize.y = newHeight;
        updateView();
        base.showPopup(autoCloseInSeconds);
    }

    private void clearAll()
    {
        int academyListCount = academyList.Count;
        for(int i=0;i< academyListCount; i++)
        {
            academyList[i].gameObject.SetActive(false);
        }
    }
}
