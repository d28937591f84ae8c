/*
 * A panel that turns a profile's academy statistics into one polygon point per game format and
 * passes label and rating lists to a Polygon child created in Awake. SetData must run after Awake,
 * and OnMoreClick passes true to the callback that SetData stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using CommonLib;

public class GlobalOrAcademyPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject globalImage;

    [SerializeField]
    private GameObject academyImage;

    [SerializeField]
    private Transform polygonHolder;

    [SerializeField]
    private Text institutionName;

    private Polygon polygon;

    private void Awake()
    {
        polygon = PrefabHandler.Instance.getNewPrefab<Polygon>(polygonHolder, true);
    }

    CommonUtils.GenericCallbackWithData moreClickCallback;
    public void SetData(Messages.ProfileInfoResponse profileData, CommonUtils.GenericCallbackWithData moreClickCallback)
    {
        this.moreClickCallback = moreClickCallback;

        List<Messages.GameFormatStatistics> gameFormatStatistics = profileData.academyStatistics;
        Messages.ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();

        List<string> ratingType = new List<string>();
        List<float> ratings = new List<float>();

        // Format numbers start at 1, so pass i looks for the entry whose gameFormat equals i + 1
        // and labels it with index i of gameFormatList and allTimeRatingList. A format with no
        // matching entry is skipped, so the two lists stay the same length.
        int gameFormatCount = gameFormatStatistics.Count;
        for (int i = 0; i < gameFormatCount; i++)
        {
            Messages.WinRatioStatistics winRatioData = null;

            for (int j = 0; j < gameFormatCount; j++)
            {
                if (i + 1 == gameFormatStatistics[j].winRatio.gameFormat)
                {
                    winRatioData = gameFormatStatistics[j].winRatio;
                    break;
                }
            }

            if (winRatioData != null)
            {
                ratingType.Add(abFeatures.gameFormatList[i] + "\n(" + profileData.allTimeRatingList[i] + ")");

                // The rating is wins plus half the draws, divided by all games: 3 ww, 2 wb, 1 lw,
                // 2 lb, 1 dw and 1 db give 6 / 10 = 0.6. No games, or a score of zero, gives 0.05
                // instead.
                int totalRatio = winRatioData.ww + winRatioData.wb + winRatioData.lw + winRatioData.lb + winRatioData.dw + winRatioData.db;
                float totalScore = winRatioData.ww + winRatioData.wb + (winRatioData.dw + winRatioData.db) * 0.5f;

                if (totalRatio > 0 && totalScore > 0)
                    ratings.Add(totalScore / totalRatio);
                else
                    ratings.Add(0.05f);
            }
        }

        polygon.SetData(ratingType, ratings);
    }

    public int GetDisplayCount
    {
        get
        {
            return polygon.GetDisplayCount;
        }
    }

    public void OnMoreClick()
    {
        AudioObject.Instance.PlayButtonClick();

        if (moreClickCallback != null)
            moreClickCallback(true);
    }
}
