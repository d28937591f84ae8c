using System.Collections.Generic;
using Byn.Awrtc;
using Byn.Awrtc.Unity;
using CommonLib;
using UnityEngine;

/// <summary>
/// Video call of a game table, a coaching or a tournament pairing, over the WebRTC asset (Byn.Awrtc): joins the
/// call's address and shows each member's video in a VideoCallHolder put in the member's BasePlayerView: each side
/// sends its player id over the call when the call is accepted, and the video from there goes to that player's view.
/// A layer given a single player view only tests the local camera (SetCallData with callbacks).
/// </summary>
public class VideoCallLayer : MonoBehaviour
{
    // holder of the local video, and the template of the remote ones
    [SerializeField]
    private VideoCallHolder videoCallHolder;

    private ICall call;
    private MediaConfig mediaConfig = new MediaConfig();
    private string address = "";
    private bool isSpectator;
    private bool showLocalVideo;
    private bool autoRejoin;
    private float rejoinDelay;
    private bool joinAfterSetup;
    private float volume = 1;

    private List<BasePlayerView> videoParentList = new List<BasePlayerView>();
    private Dictionary<ConnectionId, VideoCallHolder> remoteVideoList = new Dictionary<ConnectionId, VideoCallHolder>();

    private CommonUtils.GenericCallback localVideoSuccessCallback;
    private CommonUtils.GenericCallback localVideoFailureCallback;

    #region Properties

    /// <summary>
    /// Holder of the local video.
    /// </summary>
    public VideoCallHolder VideoCallHolder
    {
        get { return videoCallHolder; }
    }

    public bool IsSpectator
    {
        get { return isSpectator; }
    }

    public bool SwitchOffVideo
    {
        set
        {
            videoCallHolder.SwitchOffVideo(value);
            mediaConfig.Video = !value;
        }
    }

    #endregion

    #region Call Data

    /// <summary>
    /// Joins the call of the address: a spectator only watches, a player sends its audio without video.
    /// </summary>
    public void SetCallData(string address, bool isSpectator, List<BasePlayerView> videoParentList, float volume)
    {
        this.isSpectator = isSpectator;
        setCallData(address, videoParentList, volume);
        SetAudio(!isSpectator);
        SetVideo(false);
        SetShowLocalVideo(false);
        SetupCall();
        Join();
    }

    /// <summary>
    /// Joins the call of the address sending the local video, already shown in the given holder.
    /// </summary>
    public void SetCallData(string address, VideoCallHolder myVideoHolder, List<BasePlayerView> videoParentList, float volume)
    {
        isSpectator = false;
        setCallData(address, videoParentList, volume);
        videoCallHolder.gameObject.SetActive(false);
        string[] videoDevices = UnityCallFactory.Instance.GetVideoDevices();
        SetVideoDevice(videoDevices.Length > 0 ? videoDevices[0] : "");
        SetAudio(true);
        SetVideo(videoDevices.Length > 0);
        SetShowLocalVideo(false);
        SetupCall();
        Join();
    }

    /// <summary>
    /// Shows the local camera in the player's view, without joining any call: the success callback follows the
    /// first frame, the failure callback a missing camera or a failed setup.
    /// </summary>
    public void SetCallData(BasePlayerView myVideoParent, float volume, CommonUtils.GenericCallback successCallback, CommonUtils.GenericCallback failureCallback)
    {
        this.volume = volume;
        localVideoSuccessCallback = successCallback;
        localVideoFailureCallback = failureCallback;

        string[] videoDevices = UnityCallFactory.Instance.GetVideoDevices();
        if (videoDevices.Length == 0)
        {
            onLocalVideoFailure();
            return;
        }
        videoCallHolder.MyVideoLayer = this;
        videoCallHolder.VideoPlayerParent = myVideoParent;
        videoCallHolder.SetupVideoCall(videoDevices[0], false);
    }

    private void setCallData(string address, List<BasePlayerView> videoParentList, float volume)
    {
        this.address = address;
        this.volume = volume;
        this.videoParentList = videoParentList;
        videoCallHolder.MyVideoLayer = this;
    }

    #endregion

    #region Call Setup (VideoCallHolder.SetupVideoCall)

    public void SetVideoDevice(string videoDeviceName)
    {
        mediaConfig.VideoDeviceName = videoDeviceName;
    }

    public void SetAudio(bool audio)
    {
        mediaConfig.Audio = audio;
    }

    public void SetVideo(bool video)
    {
        mediaConfig.Video = video;
    }

    public void SetIdealResolution(int width, int height)
    {
        mediaConfig.IdealWidth = width;
        mediaConfig.IdealHeight = height;
    }

    public void SetIdealFps(int fps)
    {
        mediaConfig.IdealFrameRate = fps;
    }

    public void SetAutoRejoin(bool autoRejoin, float rejoinDelay)
    {
        this.autoRejoin = autoRejoin;
        this.rejoinDelay = rejoinDelay;
    }

    public void SetShowLocalVideo(bool showLocalVideo)
    {
        this.showLocalVideo = showLocalVideo;
    }

    /// <summary>
    /// Creates the call and configures its media.
    /// </summary>
    public void SetupCall()
    {
        cleanupCall();
        NetworkConfig networkConfig = new NetworkConfig();
        networkConfig.IsConference = true;
        // the signalling server and the ICE servers (comma-separated) come from the launch data
        if (GlobalData.Instance.HasConfigValue("signaling"))
        {
            networkConfig.SignalingUrl = GlobalData.Instance.GetConfigValue("signaling");
        }
        if (GlobalData.Instance.HasConfigValue("iceServers"))
        {
            foreach (string url in GlobalData.Instance.GetConfigValue("iceServers").Split(','))
            {
                networkConfig.IceServers.Add(new IceServer(url));
            }
        }
        call = UnityCallFactory.Instance.Create(networkConfig);
        call.CallEvent += onCallEvent;
        call.Configure(mediaConfig);
    }

    /// <summary>
    /// Joins the address once the call is configured.
    /// </summary>
    public void Join()
    {
        joinAfterSetup = true;
    }

    #endregion

    #region Controls

    public void SetVolume(float volume)
    {
        this.volume = volume;
        foreach (KeyValuePair<ConnectionId, VideoCallHolder> remoteVideo in remoteVideoList)
        {
            call.SetVolume(volume, remoteVideo.Key);
        }
    }

    public void SetVolume(float volume, VideoCallHolder callHolder)
    {
        if (call != null && callHolder != null && callHolder.ConnectionId != ConnectionId.INVALID)
        {
            call.SetVolume(volume, callHolder.ConnectionId);
        }
    }

    public void SetMute(bool mute)
    {
        if (call != null)
        {
            call.SetMute(mute);
        }
    }

    /// <summary>
    /// Switches off or on the video of a member.
    /// </summary>
    public void HandleSwitchOffView(bool videoOff, long playerID)
    {
        foreach (VideoCallHolder remoteVideo in remoteVideoList.Values)
        {
            if (remoteVideo.VideoPlayerParent != null && remoteVideo.VideoPlayerParent.PlayerID == playerID)
            {
                remoteVideo.SwitchOffVideo(videoOff);
            }
        }
    }

    /// <summary>
    /// Ends the call and removes the members' videos, keeping the layer for another call.
    /// </summary>
    public void ResetCall()
    {
        cleanupCall();
        foreach (VideoCallHolder remoteVideo in remoteVideoList.Values)
        {
            Destroy(remoteVideo.gameObject);
        }
        remoteVideoList.Clear();
    }

    /// <summary>
    /// Ends the call and removes the layer.
    /// </summary>
    public void RemoveCallLayer()
    {
        ResetCall();
        Destroy(videoCallHolder.gameObject);
        Destroy(gameObject);
    }

    #endregion

    #region Call Events

    private void Update()
    {
        if (call != null)
        {
            call.Update();
        }
    }

    private void OnDestroy()
    {
        cleanupCall();
    }

    private void onCallEvent(object sender, CallEventArgs args)
    {
        switch (args.Type)
        {
            case CallEventType.ConfigurationComplete:
                if (joinAfterSetup)
                {
                    call.Listen(address);
                }
                break;

            case CallEventType.ConfigurationFailed:
                onLocalVideoFailure();
                break;

            case CallEventType.ListeningFailed:
                // someone already waits on the address: call it
                call.Call(address);
                break;

            case CallEventType.ConnectionFailed:
                if (autoRejoin && joinAfterSetup)
                {
                    Scene0Controller.Instance.CallAfterDelay(rejoinDelay, () =>
                    {
                        if (call != null)
                        {
                            call.Listen(address);
                        }
                    });
                }
                break;

            case CallEventType.CallAccepted:
                call.Send(PlayerInfo.Instance.playerId.ToString(), true, ((CallAcceptedEventArgs)args).ConnectionId);
                break;

            case CallEventType.Message:
                MessageEventArgs messageArgs = (MessageEventArgs)args;
                addRemoteVideo(messageArgs.ConnectionId, long.Parse(messageArgs.Content));
                break;

            case CallEventType.CallEnded:
                removeRemoteVideo(((CallEndedEventArgs)args).ConnectionId);
                break;

            case CallEventType.FrameUpdate:
                FrameUpdateEventArgs frameArgs = (FrameUpdateEventArgs)args;
                if (frameArgs.IsRemote)
                {
                    VideoCallHolder remoteVideo;
                    if (remoteVideoList.TryGetValue(frameArgs.ConnectionId, out remoteVideo))
                    {
                        remoteVideo.UpdateVideoTexture(frameArgs.Frame, frameArgs.Format);
                    }
                }
                else if (showLocalVideo || localVideoSuccessCallback != null)
                {
                    videoCallHolder.UpdateVideoTexture(frameArgs.Frame, frameArgs.Format);
                    onLocalVideoSuccess();
                }
                break;
        }
    }

    /// <summary>
    /// Holder of a member's video, put in the view of the player whose id came over the connection.
    /// </summary>
    private void addRemoteVideo(ConnectionId connectionId, long playerID)
    {
        BasePlayerView videoParent = videoParentList.Find(parent => parent.PlayerID == playerID);
        if (videoParent == null)
        {
            return;
        }
        VideoCallHolder remoteVideo = Instantiate(videoCallHolder);
        remoteVideo.MyVideoLayer = this;
        remoteVideo.ConnectionId = connectionId;
        remoteVideo.VideoPlayerParent = videoParent;
        remoteVideo.IsRemoteVideo = true;
        remoteVideoList.Add(connectionId, remoteVideo);
        call.SetVolume(volume, connectionId);
    }

    private void removeRemoteVideo(ConnectionId connectionId)
    {
        VideoCallHolder remoteVideo;
        if (remoteVideoList.TryGetValue(connectionId, out remoteVideo))
        {
            remoteVideoList.Remove(connectionId);
            Destroy(remoteVideo.gameObject);
        }
    }

    private void onLocalVideoSuccess()
    {
        CommonUtils.GenericCallback successCallback = localVideoSuccessCallback;
        localVideoSuccessCallback = null;
        localVideoFailureCallback = null;
        if (successCallback != null)
        {
            successCallback();
        }
    }

    private void onLocalVideoFailure()
    {
        CommonUtils.GenericCallback failureCallback = localVideoFailureCallback;
        localVideoSuccessCallback = null;
        localVideoFailureCallback = null;
        if (failureCallback != null)
        {
            failureCallback();
        }
    }

    private void cleanupCall()
    {
        if (call != null)
        {
            call.CallEvent -= onCallEvent;
            call.Dispose();
            call = null;
        }
    }

    #endregion
}
