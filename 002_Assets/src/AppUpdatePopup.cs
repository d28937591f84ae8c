/*
 * Shows an app-update prompt that either opens a download link or downloads the new build itself,
 * shows progress, and then offers installation. SetData picks the starting view. It shows the
 * install view when asked, or when a stored "NewVersionDownloaded" flag exists and the file is at
 * the native download location. Otherwise it shows the update prompt filled from the AppUpgrade
 * message. Outside Google Play builds, when a download path exists, OnUpdateClick starts
 * downloadBuild on Scene0Controller. downloadBuild streams the file to that path with a progress
 * bar and records the flag on success. It then either installs at once or shows the install view.
 * forcedUpdate decides throughout whether "later" is offered and what a failed download offers.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;
using System.Collections;
using TMPro;
using UnityEngine.Networking;
using System.IO;

/*****************
 * AppUpdate Info or Force screen for users to do a Application UPGRADATION or TRANSITION
 ***************/

public class AppUpdatePopup : BasePopup
{
    [SerializeField]
    private GameObject progressHolder;
    [SerializeField]
    private RectTransform progressBar;
    [SerializeField]
    private TextMeshProUGUI progressDark, progressLight;

    [SerializeField]
    private TextMeshProUGUI messageText;
    [SerializeField]
    private GameObject updateButton;
    [SerializeField]
    private TextMeshProUGUI updateText;
    [SerializeField]
    private GameObject laterButton;
    [SerializeField]
    private GameObject installButton;


    /// <summary>
    /// Full progress bar width in UI units; setDownloadProgress scales it by a 0..1 value, so 0.5
    /// gives 290.
    /// </summary>
    private const int PROGRESS_WIDTH = 580;

    /// <summary>
    /// When true, the user cannot skip the update. The later button is hidden, a finished download
    /// installs at once, and a failed one offers a support mail instead of continuing.
    /// </summary>
    private bool forcedUpdate;
    /// <summary>
    /// Invoked when the user goes on without installing: a later click, the start of an optional
    /// download, or "Later" after a failed download.
    /// </summary>
    private CommonUtils.GenericCallback continueCallback;
    private string downloadURL = "";

    public void SetData(AppUpgrade appUpgrade, CommonUtils.GenericCallback continueCallback, bool showInstallView)
    {
        this.continueCallback = continueCallback;

        // The install view needs the stored flag and the file to both be present; a flag whose
        // file is gone falls back to the download prompt.
        if( showInstallView || (LocalStorageUtils.hasEntry("NewVersionDownloaded")
            && File.Exists(BaseNativeCall.Instance.GetDownloadedAppLocation())) )
        {
            // The flag stores the forcedUpdate value of the finished download, so reading it back
            // restores that mode.
            forcedUpdate = LocalStorageUtils.getBooleanValue("NewVersionDownloaded");
            appDownloadComplete();
        }
        else
        {
            downloadApp(appUpgrade);
        }
        

    }

    private void downloadApp(AppUpgrade appUpgrade)
    {
        HeaderText = appUpgrade.header;
        messageText.text = appUpgrade.message;
        updateText.text = appUpgrade.buttonText;
        forcedUpdate = appUpgrade.forcedUpdate;
        downloadURL = appUpgrade.appURL;
        
        updateButton.SetActive(true);
        installButton.SetActive(false);
        progressHolder.SetActive(false);
        // A lone button is centred; otherwise it takes the mirror of the later button's x so the
        // pair sits symmetric about the centre.
        if (forcedUpdate)
        {
            laterButton.SetActive(false);
            ViewUtils.SetXPos(updateButton.transform, 0);
        }
        else
        {
            laterButton.SetActive(true);
            ViewUtils.SetXPos(updateButton.transform, -laterButton.transform.localPosition.x);
        }
    }

    public void OnUpdateClick()
    {
        AudioObject.Instance.PlayButtonClick();


        //downloading app setup works only on Android
        if (!GlobalData.Instance.IsGooglePlayBuild)
        {
            string downloadFilePath = BaseNativeCall.Instance.GetDownloadedAppLocation();
            // An empty path from the native side means no local download is possible, so the link
            // is opened instead.
            if (downloadFilePath.Length > 0)
            {
                //Start Coroutine
                Scene0Controller.Instance.StartCoroutine(downloadBuild());
                if (!forcedUpdate)
                {
                    hidePopup();
                    continueCallback?.Invoke();
                }
            }
            else
            {
                Application.OpenURL(downloadURL);
            }
        }
        else
        {
            Application.OpenURL(downloadURL);
        }
    }

    IEnumerator downloadBuild()
    {
        yield return null;

        string downloadFile = BaseNativeCall.Instance.GetDownloadedAppLocation();

        // Removes any earlier file at the target path before the new download writes there.
        File.Delete(downloadFile);

        //Show Progress Bar and Hide the Buttons
        setDownloadProgress(0);

        laterButton.SetActive(false);
        updateButton.SetActive(false);
        installButton.SetActive(false);

        progressHolder.SetActive(true);
        UnityWebRequest request = new UnityWebRequest(downloadURL, UnityWebRequest.kHttpVerbGET);
        request.downloadHandler = new DownloadHandlerFile(downloadFile);
        request.SendWebRequest();
        // Polls once per frame, feeding the request's 0..1 progress to the bar until the request
        // finishes.
        while (!request.isDone)
        {
            setDownloadProgress(request.downloadProgress);
            yield return null;
        }

        // The error dialog can only be left through its buttons. "Try Again" restarts this
        // coroutine. The other button sends a support mail containing the request error when
        // forced, or continues otherwise.
        if (request.isNetworkError || request.isHttpError)
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2) as ConfirmationPopup;
            confirmation.SetMessage("Download Error", "Download of the new build got interrupted." + "\nPlease check your internet connection and try again.");
            confirmation.SetYesNoButtonText("Try Again", forcedUpdate ? "Support" : "Later", 40);
            confirmation.ShowCloseButton = false;
            confirmation.CloseWithBackButton = false;
            confirmation.CloseWithOutsideClick = false;
            confirmation.SetCallback(() =>
            {
                StartCoroutine(downloadBuild());
            }, () =>
            {
                if (forcedUpdate)
                {
                    Utilities.SendSupportMail("App Update Error : " + request.error);
                }
                else
                {
                    continueCallback?.Invoke();
                }
            });
            confirmation.showPopup();
        }
        else
        {
            // Saving forcedUpdate under the flag lets a later SetData reopen the install view in
            // the same mode.
            LocalStorageUtils.storeLocally("NewVersionDownloaded", forcedUpdate);

            if (forcedUpdate)
            {
                continueInstall();
            }
            else
            {
                // Brings the popup back, since the optional path hid it when the download started.
                showPopup();
                appDownloadComplete();
            }
        }
    }

    void setDownloadProgress(float value)
    {
        // Values above 0.999 snap to 1 so the bar fills and the text reaches 100%. A value of
        // 0.456 gives width 264.48 and "45%", because the cast truncates.
        if (value > 0.999)
            value = 1;
        ViewUtils.SetWidth(progressBar, PROGRESS_WIDTH * value);
        progressDark.text = progressLight.text = "Downloaded : " + (int)(value * 100) + "%";
    }

    void appDownloadComplete()
    {
        HeaderText = "Install New Version";
        messageText.text = "A new version of the application is ready to install.";
        updateButton.SetActive(false);
        installButton.SetActive(true);
        progressHolder.SetActive(false);

        if (forcedUpdate)
        {
            laterButton.SetActive(false);
            ViewUtils.SetXPos(installButton.transform, 0);
        }
        else
        {
            laterButton.SetActive(true);
            ViewUtils.SetXPos(installButton.transform, -laterButton.transform.localPosition.x);
        }
    }


    public void OnInstallClick()
    {
        AudioObject.Instance.PlayButtonClick();

        continueInstall();
    }

    /// <summary>
    /// Hands the downloaded file to the native installer, then exits the app.
    /// </summary>
    void continueInstall()
    {
        BaseNativeCall.Instance.InstallDownloadedApp();
        Scene0Controller.Instance.ExitApp();
    }

    public void OnLaterClick()
    {
        AudioObject.Instance.PlayButtonClick();

        continueCallback?.Invoke();
    }

}
