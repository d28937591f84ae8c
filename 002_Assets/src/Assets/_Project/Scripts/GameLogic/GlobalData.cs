/*
 * Keeps client-wide state in one instance created by the static constructor and reached through
 * Instance: config entries parsed from a URL query, session and institution data, the latest
 * socket message of each type, an online-user list with a single change listener, and state lists
 * cached per country. Setting CurrentSeason records a receipt time in local storage under the same
 * key SeasonLeftTime later reads, and schedules a season-end request. No member here locks, so
 * callers share one set of mutable collections.
 */
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using System;

public class GlobalData
{
    public static GlobalData Instance {
        get {
            return instance;
        }
    }

    private static readonly GlobalData instance;

    public enum Scenes
    {
        SCENE_INDEX_PRELOAD = 0,
        SCENE_INDEX_SPLASH = 1,
        SCENE_INDEX_LOGIN = 2,
        SCENE_INDEX_LOBBY = 3,
        SCENE_INDEX_CHAT = 4,
    }

    /// <summary>
    /// Only the static constructor calls this, so every collection exists before any accessor runs;
    /// sessionID starts as "na" and isProduction as true.
    /// </summary>
    private GlobalData()
    {
        currentConfig = new Dictionary<string, string>();
        isProduction = true;
        sessionID = "na";
        storedMessages = new Dictionary<Type, Messages.BaseMessage>();
        launchData = new Dictionary<string, string>();
        stateDetailsList = new Dictionary<string, List<Messages.StateDetails>>();
    }

    // Explicit static constructor to tell C# compiler
    // not to mark type as beforefieldinit
    static GlobalData()
    {
        instance = new GlobalData();
    }

    /// <summary>
    /// readonly fixes only the reference; the entries can still be changed.
    /// </summary>
    public readonly Dictionary<string, string> PRODUCTION_SERVER = new Dictionary<string, string>()
    {
        {"server", "www.boardapp.example" },
        {"port", "8443" }
    };

    private Dictionary<string, string> currentConfig;

    private bool isProduction;
    public string GetConfigValue(string configName)
    {
        // Throws KeyNotFoundException for an unknown name, so check HasConfigValue first.
        return currentConfig[configName];
    }
    public bool HasConfigValue(string configName)
    {
        return currentConfig.ContainsKey(configName);
    }
    public void RemoveConfigValue(string configName)
    {
        currentConfig.Remove(configName);
    }
    public void SetURLQuery(string urlQuery)
    {
        // Entries merge into the existing config and a repeated key overwrites the earlier one.
        // Example: "a=1&b&c=x=y" sets a to "1", b to "" and c to "x", since only the part after
        // the first '=' and before the next one is kept.
        string[] queryComponents = urlQuery.Split('&');

        int length = queryComponents.Length;
        for (int i = 0; i < length; ++i)
        {
            string[] keyValueComp = queryComponents[i].Split('=');
            string value = keyValueComp.Length > 1 && keyValueComp[1] != null ? keyValueComp[1] : "";
            currentConfig[keyValueComp[0]] = value;
        }
    }

    public bool IsProduction {
        get {
            return isProduction;
        }
        set {
            isProduction = value;
        }
    }

    private int currentSceneIndex;
    public int CurrentSceneIndex {
        get {
            return currentSceneIndex;
        }
        set {
            currentSceneIndex = value;
        }
    }

    private Messages.SeasonDetails currentSeason;
    public Messages.SeasonDetails CurrentSeason {
        get {
            return currentSeason;
        }
        set {
            currentSeason = value;
            // The tick count is saved before scheduling so SeasonLeftTime measures from this
            // moment; the value must not be null, because seasonEndTime is read next.
            LocalStorageUtils.storeLocally("SeasonDetailsReceivedTime", System.DateTime.Now.Ticks);
            if(currentSeason.seasonEndTime > 0)
            {
                // The delay passed is seasonEndTime / 1000 + 10 with integer division, e.g. 60000
                // gives 70. The lambda reads the field when it runs, so a season set later
                // supplies its seasonId.
                Scene0Controller.Instance.CallAfterDelay((currentSeason.seasonEndTime / 1000) + 10, () => {
                    Messages.SeasonEndRequest request = new Messages.SeasonEndRequest();
                    request.seasonId = currentSeason.seasonId;
                    Messages.MessageHandler.Instance.SendMessage(request, true);
                });
            }
        }
    }

    public long SeasonLeftTime {
        get {
            if(currentSeason == null)
            {
                return 0;
            }
            
            // Returns 0 with no season; otherwise end time minus the difference reported for the
            // stored key, which can go negative once the season has passed.
            long timeDifference = Utilities.GetTimeDifference("SeasonDetailsReceivedTime");
            return currentSeason.seasonEndTime - timeDifference;
        }
    }

    private string sessionID;
    public string SessionID {
        get {
            return sessionID;
        }
        set {
            sessionID = value;
        }
    }

    /// <summary>
    /// 0 stands for no institution.
    /// </summary>
    public int CurrentInstitutionID {
        get {
            if(CurrentInstitution != null)
            {
                return CurrentInstitution.institutionId;
            }
            return 0;
        }
    }

    public Messages.Institution CurrentInstitution { get; set; }

    /// <summary>
    /// -1 stands for no institution.
    /// </summary>
    public long DefaultChatGroupID {
        get {
            if (CurrentInstitution == null)
            {
                return -1;
            }
            return CurrentInstitution.defaultGroupId;
        }
    }

    /// <summary>
    /// One slot per runtime type: a newer message of the same type replaces the older one. Lookups
    /// use typeof(T), so a stored subclass is not found through its base type.
    /// </summary>
    Dictionary<Type, Messages.BaseMessage> storedMessages;

    public void StoreSocketMessage(Messages.BaseMessage message)
    {
        storedMessages[message.GetType()] = message;
    }

    public T GetStoredSocketMessage<T>() where T : Messages.BaseMessage
    {
        if (storedMessages.ContainsKey(typeof(T)))
        {
            return (T) storedMessages[typeof(T)];
        }

        return null;
    }

    public void RemoveStoredSocketMessage<T>() where T : Messages.BaseMessage
    {
        if (storedMessages.ContainsKey(typeof(T)))
        {
            storedMessages.Remove(typeof(T));
        }
    }

    CommonUtils.GenericCallbackWithData onUserStatusChange;
    /// <summary>
    /// Needs an OnlineUserList stored beforehand, or userList is null here. A player is added only
    /// when coming online and absent, removed only when going offline and present; the same list is
    /// stored again and passed to the registered listener.
    /// </summary>
    public void SetUserOnlineStatusChange(Messages.OnlineStatusChange statusChange)
    {
        Messages.OnlineUserList userList = GetStoredSocketMessage<Messages.OnlineUserList>();
        if(userList.onlineUserList.Contains(statusChange.changedPlayerID))
        {
            if(!statusChange.status)
            {
                userList.onlineUserList.Remove(statusChange.changedPlayerID);
            }
        } else
        {
            if(statusChange.status)
            {
                userList.onlineUserList.Add(statusChange.changedPlayerID);
            }
        }

        StoreSocketMessage(userList);
        if(onUserStatusChange != null)
        {
            onUserStatusChange(userList);
        }
    }

    public Messages.OnlineUserList GetOnlineUsers(CommonUtils.GenericCallbackWithData onUserListChangeCallback)
    {
        // Replaces any earlier callback, so only the most recent caller is notified.
        onUserStatusChange = onUserListChangeCallback;
        return GetStoredSocketMessage<Messages.OnlineUserList>();
    }

    public void ClearAllStoredSocketMessages()
    {
        storedMessages.Clear();
    }

    Dictionary<string, string> launchData;
    public Dictionary<string, string> LaunchData {
        get {
            return launchData;
        }

        set {
            launchData = value;
        }
    }

    bool isLandscape;
    public bool IsLandscape {
        get {
            return isLandscape;
        }
        set {
            isLandscape = value;
        }
    }

    bool hasDeviceCam;
    public bool HasDeviceCam {
        get {
            return hasDeviceCam;
        }
    }

    public void CheckDeviceCamera()
    {
        // Must run before HasDeviceCam is read; until then it reports false.
        hasDeviceCam = WebCamTexture.devices.Length > 0 ? true : false;
    }

    bool tournamentEnabled;
    public bool TournamentEnabled {
        get {
            return tournamentEnabled;
        }

        set {
            tournamentEnabled = value;
        }
    }

    bool updatedPlayerData;
    public bool UpdatedPlayerData {
        get {
            return updatedPlayerData;
        }

        set {
            updatedPlayerData = value;
        }
    }
    private Dictionary<string, List<Messages.StateDetails>> stateDetailsList;
    public void SetStateDetails(Messages.StateListResponse listResponse)
    {
        // The first list received for a country is kept and later responses for it are ignored.
        if (!stateDetailsList.ContainsKey(listResponse.countryID))
        {
            stateDetailsList.Add(listResponse.countryID, listResponse.stateDetailsList);
        }
    }

    public bool HasStateDetails(string countryID)
    {
        return stateDetailsList.ContainsKey(countryID);
    }

    public List<Messages.StateDetails> GetStateDetails(string countryID)
    {
        if(HasStateDetails(countryID))
        {
            return stateDetailsList[countryID];
        }
        return null;
    }

    public Messages.StateDetails GetStateDetails(string countryID, string stateID)
    {
        // Throws KeyNotFoundException if the country was never set; returns the first state with a
        // matching ID, or null if none matches.
        List<Messages.StateDetails> listStateDetails = stateDetailsList[countryID];
        Messages.StateDetails stateDetails = null;
        foreach(Messages.StateDetails d in listStateDetails)
        {
            if(d.stateID.Equals(stateID))
            {
                stateDetails = d;
                break;
            }
        }

        return stateDetails;
    }

    public bool IsGooglePlayBuild {
        get {
            // True when the version string contains a G or g anywhere, e.g. "1.2G" or "g3".
            return (Application.version.Contains("G") || Application.version.Contains("g"));
        }
    }
}
