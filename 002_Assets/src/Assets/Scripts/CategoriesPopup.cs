/*
 * Popup that switches between an age panel and a rating panel, and builds a rating-range scroller
 * when it starts.
 */
using UnityEngine;

public class CategoriesPopup : BasePopup
{

    [SerializeField]
    private GameObject agePanel;
    [SerializeField]
    private GameObject ratingPanel;

    [SerializeField]
    private RectTransform ratingRangeScrollParent;
    private SnapScroller ratingRangeScroller;

    public void onClickAgeCategory()
    {
        // Each click handler shows one panel and hides the other.
        agePanel.SetActive(true);
        ratingPanel.SetActive(false);
    }
    public void onClickRatingCategory()
    {
        agePanel.SetActive(false);
        ratingPanel.SetActive(true);
    }
    private void Start()
    {
        // ratingRangeScroller stays null until Start runs.
        ratingRangeScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(ratingRangeScrollParent);
    }
}
