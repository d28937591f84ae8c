/*
 * Wraps a YoutubePlayer in a resizable panel with a header, a bottom control bar, seek buttons and
 * play/pause icons. Awake records the design sizes of the panel and the video holder, then resets
 * everything. SetView sizes the holder to a panel width and stacks the optional bars around it.
 * Callers set URL and the callbacks through SetOnVideoCallback before PlayVideo, which loads the
 * video, fills in the total time and starts playback. setPlayPause is the one toggle that both
 * drives the VideoPlayer and swaps the icons, and Update rewrites the elapsed time every frame.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using YoutubePlayer;

public class CustomVideoPlayer : MonoBehaviour
{
    [SerializeField]
    private RectTransform mySize;

    [SerializeField]
    private Text headerText;

    [SerializeField]
    private RawImage videoHolder;
    [SerializeField]
    private RectTransform videoHolderSize;
    [SerializeField]
    private GameObject headerBar;
    [SerializeField]
    private GameObject bottomBar;
    [SerializeField]
    private GameObject playIcon;
    [SerializeField]
    private GameObject pauseIcon;
    [SerializeField]
    private GameObject playIconBig;
    [SerializeField]
    private GameObject pauseIconBig;

    [SerializeField]
    private Text videoTimeDisplay;
    [SerializeField]
    private Text videoTotalTime;

    [SerializeField]
    private YoutubePlayer.YoutubePlayer youtubePlayer;
    [SerializeField]
    private VideoPlayerProgress progressBar;
    [SerializeField]
    private VideoVolumeBar volumeBar;

    /// <summary>
    /// Design sizes captured in Awake before any resize; SetView falls back to the holder's
    /// height-to-width ratio from here when no ratio is given.
    /// </summary>
    private Vector2 myActualSize, videoHolderActualSize;

    private const int HEADER_HEIGHT = 70;
    private const int BOTTOM_BAR_HEIGHT = 120;
    private const int INNER_PANEL_PADDING = 16;

    private CommonUtils.GenericCallbackWithData onHeaderCallback;
    private CommonUtils.GenericCallback videoEndCallback;
    private void Awake()
    {
        myActualSize = mySize.sizeDelta;
        videoHolderActualSize = videoHolderSize.sizeDelta;

        ClearVideo();
    }

    private void Start()
    {
        youtubePlayer.SetCamera(Scene0Controller.Instance.MyCamera);
    }

    public string URL
    {
        set
        {
            if (value == null)
            {
                youtubePlayer.youtubeUrl = "";
                return;
            }

            youtubePlayer.youtubeUrl = value;
        }
    }

    /// <summary>
    /// The aspect ratio is height over width, and a value within 0.1 of zero falls back to the
    /// design ratio. Example: panelWidth 600 with a 400x225 holder gives a 584x328.5 video, a panel
    /// height of 328.5+16+70+120 = 534.5, and a holder Y of (534.5-16-328.5)*0.5-70 = 25.
    /// </summary>
    public void SetView(int panelWidth, bool showHeader = true, bool showBottomBar = true, float aspectRatio = 0f)
    {
        int myInnerpanelWidth = panelWidth - INNER_PANEL_PADDING;
        headerBar.SetActive(showHeader);
        bottomBar.SetActive(showBottomBar);

        float actualAspectRatio = aspectRatio < 0.1f && aspectRatio > -0.1f ? (videoHolderActualSize.y / videoHolderActualSize.x) : aspectRatio;
        videoHolderSize.sizeDelta = new Vector2(myInnerpanelWidth, myInnerpanelWidth * actualAspectRatio);
        float targetHeight = videoHolderSize.sizeDelta.y + INNER_PANEL_PADDING + (showHeader ? HEADER_HEIGHT : 0) + (showBottomBar ? BOTTOM_BAR_HEIGHT : 0);
        mySize.sizeDelta = new Vector2(panelWidth, targetHeight);
        ViewUtils.SetYPos(videoHolderSize, (mySize.sizeDelta.y - INNER_PANEL_PADDING - videoHolderSize.sizeDelta.y) * 0.5f - (showHeader ? HEADER_HEIGHT : 0));

    }

    public void SetOnVideoCallback(CommonUtils.GenericCallbackWithData onHeaderCallback, CommonUtils.GenericCallback videoEndCallback = null)
    {
        this.onHeaderCallback = onHeaderCallback;
        this.videoEndCallback = videoEndCallback;
    }

    /// <summary>
    /// Seeks back 10 seconds, clamped at 0, and does nothing until the player is prepared.
    /// </summary>
    public void OnLeftArrowClick()
    {
        if(youtubePlayer.VideoPlayer.isPrepared)
        {
            AudioObject.Instance.PlayButtonClick();
            double currentTime = youtubePlayer.VideoPlayer.time;
            currentTime -= 10;
            if (currentTime < 0)
            {
                currentTime = 0;
            }
            youtubePlayer.VideoPlayer.time = currentTime;
        }
    }

    /// <summary>
    /// Seeks forward 10 seconds, clamped at the clip length.
    /// </summary>
    public void OnRightArrowClick()
    {
        if (youtubePlayer.VideoPlayer.isPrepared)
        {
            AudioObject.Instance.PlayButtonClick();
            double currentTime = youtubePlayer.VideoPlayer.time;
            currentTime += 10;
            if (currentTime > youtubePlayer.VideoPlayer.length)
            {
                currentTime = youtubePlayer.VideoPlayer.length;
            }
            youtubePlayer.VideoPlayer.time = currentTime;
        }
    }

    public void OnPlayButton()
    {
        AudioObject.Instance.PlayButtonClick();
        setPlayPause();
    }

    /// <summary>
    /// With handleAspectRatio set, the player reports the video's ratio and the panel is resized to
    /// it through onVideoAspectRatio.
    /// </summary>
    public async void PlayVideo(bool handleAspectRatio = false)
    {
        PopupLayer.Instance.ShowBusyCursor(0, 2);
        CommonUtils.GenericCallbackWithData onVideoAspectRatioCB = null;
        if(handleAspectRatio)
        {
            onVideoAspectRatioCB = onVideoAspectRatio;
        }
        await youtubePlayer.PlayVideoAsync(null, onHeaderCallback, videoEndCallback, onVideoAspectRatioCB);
        videoTotalTime.text = Utilities.GetLeftOverTimeDisplay((long)(youtubePlayer.VideoPlayer.length * 1000), true, true);
        // Pausing first makes setPlayPause take its play branch, so playback starts with the pause
        // icon shown.
        youtubePlayer.VideoPlayer.Pause();
        setPlayPause();
        PopupLayer.Instance.HideBusyCursor(2);
    }

    /// <summary>
    /// Keeps the current panel width and bar visibility. The data must be a boxed float, otherwise
    /// the cast throws InvalidCastException.
    /// </summary>
    private void onVideoAspectRatio(object aspectRatio)
    {
        Debug.Log(aspectRatio + " :: ");
        SetView((int)mySize.sizeDelta.x, headerBar.activeSelf, bottomBar.activeSelf, (float)aspectRatio);
    }

    private void setPlayPause()
    {
        // isPlay ends true when playback was just started, so the pause icon is shown and the play
        // icon hidden.
        bool isPlay = true;
        if (youtubePlayer.VideoPlayer.isPlaying)
        {
            isPlay = false;
            youtubePlayer.VideoPlayer.Pause();
        }
        else
        {
            youtubePlayer.VideoPlayer.Play();
        }
        playIcon.SetActive(!isPlay);
        pauseIcon.SetActive(isPlay);
    }

    /// <summary>
    /// Elapsed time is converted from seconds to milliseconds for the formatter.
    /// </summary>
    private void Update()
    {
        videoTimeDisplay.text = Utilities.GetLeftOverTimeDisplay((long)(youtubePlayer.VideoPlayer.time * 1000), true, true);
    }

    /// <summary>
    /// Resets the URL, the texts and the player, then runs setPlayPause so the icons follow the
    /// resulting playback state.
    /// </summary>
    public void ClearVideo()
    {
        URL = "";
        headerText.text = "";
        videoTimeDisplay.text = "00:00";
        videoTotalTime.text = "00:00";
        youtubePlayer.ClearVideo();
        setPlayPause();
        
    }
}
