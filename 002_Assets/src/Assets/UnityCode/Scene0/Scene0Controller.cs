
/*
 * Keeps one bootstrap object alive across scene loads, sets up the app when it wakes, and moves
 * between scenes through a per-frame state machine. Update calls the delegate stored for the
 * current SceneState, and the states advance one step per frame: RESET, PRELOAD (starts the async
 * load), LOAD (waits for it), UNLOAD, POSTLOAD (records the new index and calls
 * BaseController.onSceneLoad with sceneInitData), READY, then RUN. RUN polls until nextSceneIndex
 * differs from GlobalData's current index, which is how the static SwitchScene triggers the next
 * pass. Start points nextSceneIndex at the splash scene so the first pass begins. The same object
 * also relays notification events, pause and resume, the back key, and delayed callbacks.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using static CommonLib.CommonUtils;
using static CommonLib.PlayerInfo;
using VoxelBusters.NativePlugins;
using UnityEngine.Networking;

public class Scene0Controller : MonoBehaviour
{
    /// <summary>
    /// Each value indexes updateDelegates, and COUNT gives the array length, so a new state must be
    /// added before COUNT and given a handler in Awake.
    /// </summary>
    private enum SceneState
    {
        RESET = 0,
        PRELOAD,
        LOAD,
        UNLOAD,
        POSTLOAD,
        READY,
        RUN,
        COUNT
    }

    [SerializeField]
    private RectTransform panel;

    [SerializeField]
    private Image background;

    [SerializeField]
    private GameObject cysafenLogo;

    [SerializeField]
    private Image academyLogo;

    [SerializeField]
    private GameObject academyLogoHolder;

    private delegate void UpdateDelegate();


    private static Scene0Controller instance;

    public static Scene0Controller Instance
    {
        get
        {
            return instance;

        }
    }


    private readonly String CLASSNAME;
    private Dictionary<String, object> sceneInitData;

    private AsyncOperation sceneLoadTask;
    private short nextSceneIndex = -1;
    private Camera myCamera;

    public Scene0Controller()
    {
        CLASSNAME = this.GetType().Name;
    }

    private SceneState sceneState;
    private UpdateDelegate[] updateDelegates;


    /// <summary>
    /// Does nothing if no instance exists yet. For a different scene it only sets nextSceneIndex,
    /// and the RUN state picks that up on the next frame. Reloading the current scene would never
    /// be noticed by RUN, because the indices match, so that case loads the scene directly and
    /// calls onSceneLoad when it completes.
    /// </summary>
    public static void SwitchScene(short nextSceneIndex, Dictionary<String, object> loadData = null)
    {
        if (instance != null)
        {
            SocketMessageParser.Instance.SceneChangeUnderProcess = true;
            if (loadData == null)
            {
                loadData = new Dictionary<string, object>();
            }
            instance.sceneInitData = loadData;

            if (GlobalData.Instance.CurrentSceneIndex != nextSceneIndex)
            {
                instance.nextSceneIndex = nextSceneIndex;
            }
            else
            {
                SceneManager.LoadSceneAsync(nextSceneIndex).completed += (obj) => { BaseController.Instance.onSceneLoad(instance.sceneInitData); };
            }
        }
    }

    protected void Awake()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);

        if (Application.isMobilePlatform)
        {
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 0;
        }

        Scene0Controller.instance = this;

        // The delegates are indexed by the integer value of each state, for example RUN maps to 6.
        updateDelegates = new UpdateDelegate[(int)SceneState.COUNT];

        cysafenLogo.SetActive(true);
        academyLogoHolder.SetActive(false);

        updateDelegates[(int)SceneState.RESET] = UpdateSceneReset;
        updateDelegates[(int)SceneState.PRELOAD] = UpdateScenePreload;
        updateDelegates[(int)SceneState.LOAD] = UpdateSceneLoad;
        updateDelegates[(int)SceneState.UNLOAD] = UpdateSceneUnload;
        updateDelegates[(int)SceneState.POSTLOAD] = UpdateScenePostload;
        updateDelegates[(int)SceneState.READY] = UpdateSceneReady;
        updateDelegates[(int)SceneState.RUN] = UpdateSceneRun;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        DOTween.Init(true, true, LogBehaviour.Default);

        DeviceData.Instance.SetDeviceData();

        gameObject.AddComponent<HTTPCall>();

        BaseNativeCall.Instance.GetLaunchData(false);

        SetupPlayerInfo(false, false);

        GlobalData.Instance.IsLandscape = true;
        Application.runInBackground = true;

        // Logging is on only when GlobalData reports a non-production build.
        Debug.unityLogger.logEnabled = !GlobalData.Instance.IsProduction;

        GlobalData.Instance.CheckDeviceCamera();

        // The sound key stands in for all three preferences, so the defaults are written only when
        // it is missing, which means on the first run.
        if (!LocalStorageUtils.hasEntry("sound on/off"))
        {
            LocalStorageUtils.storeLocally("sound on/off", true);
            LocalStorageUtils.storeLocally("vibration on/off", true);
            LocalStorageUtils.storeLocally("notification on/off", true);
        }

        StartCoroutine(SetCamera());

        BaseNativeCall.Instance.CheckForInAppUpdate();

    }

    /// <summary>
    /// Reads a stored "WxH" string, so "1280x720" becomes 1280 and 720. int.Parse throws if either
    /// part is not a number.
    /// </summary>
    private void setFullScreen()
    {
        string[] screenSizeArray = LocalStorageUtils.getStringValue("MyScreenSize").Split('x');

        int width = int.Parse(screenSizeArray[0]);
        int height = int.Parse(screenSizeArray[1]);
        Screen.SetResolution(width, height, true);
    }

    /// <summary>
    /// Credentials from the "u"/"p" config values take priority over the stored user, and
    /// checkOnlyURLQuery limits the lookup to them. A login starts only when loginImmediately is
    /// set and credentials were found.
    /// </summary>
    public void SetupPlayerInfo(bool checkOnlyURLQuery, bool loginImmediately)
    {
        bool loggedIn = false;
        if (GlobalData.Instance.HasConfigValue("u"))
        {
            PlayerInfo playerInfo = PlayerInfo.Instance;

            playerInfo.ClearData();

            string value = GlobalData.Instance.GetConfigValue("u");
            // A value containing "@" is taken as an email address, and anything else is taken as
            // mobile1.
            if (value.Contains("@"))
            {
                playerInfo.email = value;
            }
            else
            {
                playerInfo.mobile1 = value;
            }
            playerInfo.password = GlobalData.Instance.GetConfigValue("p");
            playerInfo.loginType = LoginType.EMAIL_LOGIN;
            loggedIn = true;

            // The config entries are removed so a later call falls through to the stored user
            // instead of applying them again.
            GlobalData.Instance.RemoveConfigValue("u");
            GlobalData.Instance.RemoveConfigValue("p");
        }
        else if (!checkOnlyURLQuery && LocalStorageUtils.hasEntry("loggedInUser"))
        {
            string loggedInUserString = LocalStorageUtils.getStringValue("loggedInUser");
            // Stored JSON that has neither mobile field gets its "mobile" key renamed before
            // parsing, so {"mobile":"123"} becomes {"mobile1":"123"}.
            if (!loggedInUserString.Contains("mobile1") && !loggedInUserString.Contains("mobile2"))
            {
                loggedInUserString = loggedInUserString.Replace("\"mobile\":", "\"mobile1\":");
            }
            PlayerInfo.FromJSON(loggedInUserString);
            loggedIn = true;
            if (LocalStorageUtils.hasEntry("currentInstitution"))
            {
                Institution currentInstitution = SocketMessageParser.GetMessage<Institution>(LocalStorageUtils.getStringValue("currentInstitution"));

                // For any institution id outside this set, a local logo image replaces the default
                // logo, but only if the file loads. Otherwise the default logo stays.
                if(currentInstitution.institutionId != 0 && 
                    currentInstitution.institutionId != 1 && 
                    currentInstitution.institutionId != 2 && 
                    currentInstitution.institutionId != 26 &&
                    currentInstitution.institutionId != 35)
                {
                    Texture2D tex = Utilities.GetImageFromLocalFile("AcademyLogo/" + currentInstitution.institutionId + ".png");

                    if (tex != null)
                    {
                        cysafenLogo.SetActive(false);

                        // The pivot (0,0) anchors the sprite at its bottom-left corner, and
                        // SetNativeSize then sizes the image to the texture's pixels.
                        academyLogo.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 00));

                        academyLogo.SetNativeSize();

                        academyLogoHolder.SetActive(true);
                    }

                }
                
            }
        }
        if (loginImmediately && loggedIn)
        {
            LoginHandler.Instance.StartLogin(true);
        }
    }


    protected void Start()
    {
        if (LocalStorageUtils.hasEntry("MyScreenSize"))
        {
            handleScreenSize();
        }
        else
        {
            handleScreenSize();
        }
    }

    /// <summary>
    /// Stores the panel bounds centred on the origin. A 1920x1080 panel gives LEFT_END -960,
    /// RIGHT_END 960, TOP_END 540 and BOTTOM_END -540. Integer division truncates odd sizes, so a
    /// width of 1081 still gives ±540.
    /// </summary>
    private void handleScreenSize()
    {
        GameConstants.TOTAL_SCREEN_WIDTH = (int)panel.rect.width;
        GameConstants.TOTAL_SCREEN_HEIGHT = (int)panel.rect.height;
        GameConstants.LEFT_END = -GameConstants.TOTAL_SCREEN_WIDTH / 2;
        GameConstants.RIGHT_END = GameConstants.TOTAL_SCREEN_WIDTH / 2;
        GameConstants.TOP_END = GameConstants.TOTAL_SCREEN_HEIGHT / 2;
        GameConstants.BOTTOM_END = -GameConstants.TOTAL_SCREEN_HEIGHT / 2;

        Vector2 backSize = new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT);

        // The background is rotated 90 degrees in landscape, so its width and height are swapped
        // to still cover the panel: 1920x1080 becomes a sizeDelta of (1080,1920).
        if (GlobalData.Instance.IsLandscape)
        {
            background.transform.Rotate(0, 0, 90);
            backSize.x = GameConstants.TOTAL_SCREEN_HEIGHT;
            backSize.y = GameConstants.TOTAL_SCREEN_WIDTH;
        }

        background.rectTransform.sizeDelta = backSize;

        Input.multiTouchEnabled = false;


        // Setting RESET here starts the first pass of the state machine, which loads the splash
        // scene.
        nextSceneIndex = (short)GlobalData.Scenes.SCENE_INDEX_SPLASH;
        sceneState = SceneState.RESET;
    }


    void OnEnable()
    {

        // Register callbacks
        NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
        // Launching from a remote notification and receiving one both go to the same handler.
        // OnDisable removes exactly these handlers, so none stay attached to a disabled object.
        NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent += DidReceiveRemoteNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent += DidReceiveLocalNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent += DidReceiveRemoteNotificationEvent;
    }

    void OnDisable()
    {
        // Unregister callbacks
        NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
        NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent -= DidReceiveRemoteNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent -= DidReceiveLocalNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent -= DidReceiveRemoteNotificationEvent;
    }

    #region Callback methods
    /// <summary>
    /// The changed flag is set before the token is stored and sent. If SendRegKey's conditions are
    /// not met yet, the flag stays true, and a later call still sends the token.
    /// </summary>
    void DidFinishRegisterForRemoteNotificationEvent(string deviceToken, string error)
    {
        LocalStorageUtils.getStringValue("RegKey");
        LocalStorageUtils.storeLocally("HasRegKeyChanged", true);
        LocalStorageUtils.storeLocally("RegKey", deviceToken);

        SendRegKey();
        
    }

    void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
    {
    }

    void DidReceiveLocalNotificationEvent(CrossPlatformNotification _notification)
    {
    }

    /// <summary>
    /// Copies each entry of the notification payload into GlobalData's launch data as a string.
    /// </summary>
    void DidReceiveRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
        System.Collections.IDictionary userInfo = _notification.UserInfo;


        Dictionary<string, string> launchData = GlobalData.Instance.LaunchData;

        foreach (string key in userInfo.Keys)
        {
            launchData.Add(key, userInfo[key].ToString());
        }
    }
    #endregion



    /// <summary>
    /// Sends the stored token only on iOS or Android, and only when a player id is set, the current
    /// scene is at or past splash, no login is running, and the token has changed. Clearing the
    /// flag afterwards means the token is sent once per change.
    /// </summary>
    public void SendRegKey()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (PlayerInfo.Instance.playerId > 0 &&
                GlobalData.Instance.CurrentSceneIndex >= (int)GlobalData.Scenes.SCENE_INDEX_SPLASH &&
                !LoginHandler.Instance.IsLoginRunning &&
                LocalStorageUtils.getBooleanValue("HasRegKeyChanged"))
            {
                string regKey = LocalStorageUtils.getStringValue("RegKey");

                RegKey sendRegKey = new RegKey();
                sendRegKey.regKey = regKey;

                MessageHandler.Instance.SendMessage(sendRegKey, true);

                LocalStorageUtils.storeLocally("HasRegKeyChanged", false);
            }
        }

        
    }

    protected void Update()
    {
        // The null check covers frames after OnDestroy has cleared the delegates.
        if (updateDelegates != null && updateDelegates[(int)sceneState] != null)
        {
            updateDelegates[(int)sceneState]();
        }


        // KeyCode.Escape is also what the Android back button reports.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            onBackButtonClicked();
        }

    }


    protected void OnDestroy()
    {
        try
        {
            // Walks the stored game requests from last to first and sends at most one message. For
            // the first unfinished, non-challenge link found, it cancels the request if this
            // player is the first on team A, or withdraws if the player has joined the game.
            List<BaseGameLink> gameRequestList = SQLConnection.Instance.GetGameRequests();

            for (int index = gameRequestList.Count - 1; index >= 0; index--)
            {
                BaseGameLink gameLink = gameRequestList[index];
                if (gameLink.gameTemplate.gameSubVariation != (int)MessageDataConstants.GameSubVariation.Challenge && gameLink.linkStatus < (int)MessageDataConstants.GameLinkStatus.Completed)
                {
                    if (gameLink.teamAPlayers[0].playerId == PlayerInfo.Instance.playerId)
                    {
                        CancelNewGameRequest cancelNewGameRequest = new CancelNewGameRequest();
                        cancelNewGameRequest.gameLinkId = gameLink.gameLinkId;
                        MessageHandler.Instance.SendMessage(cancelNewGameRequest, true);
                        break;
                    }
                    else if (Utilities.AmIPartOfTheGame(gameLink))
                    {
                        WithdrawGameJoinRequest withdrawGameJoinRequest = new WithdrawGameJoinRequest();
                        withdrawGameJoinRequest.gameLinkId = gameLink.gameLinkId;
                        MessageHandler.Instance.SendMessage(withdrawGameJoinRequest, true);
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged and swallowed so the delegate and instance cleanup below still
            // runs.
            Debug.LogError(ex.Message + "\n" + ex.StackTrace);
        }
        if (updateDelegates != null)
        {
            for (int index = 0; index < (int)SceneState.COUNT; index++)
            {
                updateDelegates[index] = null;
            }
            updateDelegates = null;
        }
        BaseNativeCall.OnDestroy();
        instance = null;
    }

    #region SceneUpdates
    void UpdateSceneReset()
    {
        // Collects garbage between scenes, before the next load starts.
        System.GC.Collect();
        sceneState = SceneState.PRELOAD;

    }

    void UpdateScenePreload()
    {
        // Any index at or below the preload scene is replaced by the splash scene.
        if (nextSceneIndex > (int)GlobalData.Scenes.SCENE_INDEX_PRELOAD)
        {
            sceneLoadTask = SceneManager.LoadSceneAsync(nextSceneIndex);
        }
        else
        {
            sceneLoadTask = SceneManager.LoadSceneAsync((int)GlobalData.Scenes.SCENE_INDEX_SPLASH);
        }


        sceneState = SceneState.LOAD;
    }

    void UpdateSceneLoad()
    {
        if (sceneLoadTask.isDone)
        {
            sceneState = SceneState.UNLOAD;
        }
    }


    void UpdateSceneUnload()
    {
        sceneState = SceneState.POSTLOAD;
    }

    /// <summary>
    /// The current index is set before onSceneLoad, so RUN does not restart at once. If onSceneLoad
    /// calls SwitchScene with a new index, RUN sees the difference two frames later.
    /// </summary>
    void UpdateScenePostload()
    {
        GlobalData.Instance.CurrentSceneIndex = nextSceneIndex;

        sceneState = SceneState.READY;

        BaseController.Instance.onSceneLoad(sceneInitData);

    }

    void UpdateSceneReady()
    {
        sceneState = SceneState.RUN;
    }

    void UpdateSceneRun()
    {
        if (GlobalData.Instance.CurrentSceneIndex != nextSceneIndex)
        {
            Debug.Log(CLASSNAME + " : Changing Scene Index to " + nextSceneIndex);
            sceneState = SceneState.RESET;
        }
    }


    /// <summary>
    /// Checks once per second until a camera is rendering, then caches it. Until then, MyCamera
    /// falls back to Camera.main.
    /// </summary>
    IEnumerator SetCamera()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(1);

        while (Camera.current == null)
        {
            yield return waitForSeconds;
        }

        myCamera = Camera.current;
    }

    public Camera MyCamera
    {
        get
        {
            if (myCamera == null)
            {
                return Camera.main;
            }
            return myCamera;
        }
    }

    /// <summary>
    /// The coroutine runs on this object, which persists across scene loads, so the callback still
    /// fires after a scene change. A null callback is skipped.
    /// </summary>
    public void CallAfterDelay(float seconds, GenericCallback genericCallback)
    {
        StartCoroutine(DelayCoroutine(seconds, genericCallback));
    }
    private IEnumerator DelayCoroutine(float seconds, GenericCallback genericCallback)
    {
        yield return new WaitForSeconds(seconds);

        genericCallback?.Invoke();
    }


    public void CallAfterDelay(float seconds, object data, GenericCallbackWithData genericCallback)
    {
        StartCoroutine(DelayCoroutine(seconds, data, genericCallback));
    }
    private IEnumerator DelayCoroutine(float seconds, object data, GenericCallbackWithData genericCallback)
    {
        yield return new WaitForSeconds(seconds);

        genericCallback?.Invoke(data);
    }
    #endregion

    /// <summary>
    /// Sets the pause flag, then forwards the change to the controller and the socket parser. Any
    /// exception from either is only logged.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        try
        {
            ViewUtils.ApplicationInPause = pause;
            //Dispatch Event
            if (pause)
            {
                BaseController.Instance.OnPause();
                SocketMessageParser.Instance.OnPause();
            }
            else
            {
                BaseController.Instance.OnResume();
                SocketMessageParser.Instance.OnResume();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }



    public void ExitApp()
    {
        Application.Quit();
    }


    /// <summary>
    /// The back key closes the top popup first. The current controller handles it only once no
    /// popups are open.
    /// </summary>
    private void onBackButtonClicked()
    {
        if (BaseController.Instance != null)
        {
            if (PopupUtils.Instance.HasClosedAllPopups)
            {
                BaseController.Instance.OnBackButtonClicked();
            }
            else
            {
                PopupUtils.Instance.CloseTopPopup(true);
            }
        }

    }
}
