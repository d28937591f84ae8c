/*
 * Shows a player's tournament prize certificates. SetData shows the first prize, so both lists
 * must be non-empty and in matching order. DownloadCertificate asks for a folder, then saves one
 * certificate per category name in turn.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine.UI;

public class TournamentCertificatePopup : BaseCertificatePopup
{
    List<string> prizeCategoryNameList;
    List<PrizeItem> myPrizeList;

    public void SetData(TournamentItem tournament, List<string> prizeCategoryNameList, List<PrizeItem> myPrizeList) {
        this.myPrizeList = myPrizeList;
        player = myPrizeList[0].player;
        this.prizeCategoryNameList = prizeCategoryNameList;

        ((TournamentCertificateHolder)certificateHolder).SetData(tournament, prizeCategoryNameList[0], myPrizeList[0], onCertificateClick);
    }

    public override void DownloadCertificate() {
        AudioObject.Instance.PlayButtonClick();

        UtilsLayer.Instance.ShowSaveFolderDialog("Select Destination", (path) => {
            saveNextCertificate(0, path + "");
        });
    }

    /// <summary>
    /// Loads entry index into the holder and takes a screenshot. The coroutine's callback then
    /// moves to index + 1, and the popup hides once every entry has been saved.
    /// </summary>
    void saveNextCertificate(int index, string path) {
        if (index < prizeCategoryNameList.Count) {
            ((TournamentCertificateHolder)certificateHolder).SetData(prizeCategoryNameList[index], myPrizeList[index]);
            StartCoroutine(takeScreenShot(path, () => {
                saveNextCertificate(index + 1, path);
            }));
        }
        else {
            hidePopup();
        }
    }
}
