/*
 * Displays one participant's video call stream in a RawImage. Assigning VideoPlayerParent
 * reparents the holder into that view's video slot, copies its size and stretch setting, and
 * registers the holder together with MyVideoLayer. MyVideoLayer must therefore be injected first.
 * UpdateVideoTexture receives frames, hides the holder while video is off or frames stop, and
 * resizes once to the frame's aspect ratio. SetupVideoCall configures the injected layer and
 * optionally joins.
 */
using Byn.Awrtc;
using Byn.Awrtc.Unity;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class VideoCallHolder : MonoBehaviour {
    [SerializeField]
	private RectTransform mySize;
	[SerializeField]
	private RawImage videoCallImage;

	public VideoCallLayer MyVideoLayer { private get; set; }  //dependency injection
	public bool StretchVideo { private get; set; }

	/// <summary>
	/// The id starts as INVALID and returns to INVALID when a null frame arrives.
	/// </summary>
	public ConnectionId ConnectionId { get; set; } = ConnectionId.INVALID;
	private Texture2D videoTexture;
	private bool switchOffVideo;
    private BasePlayerView videoPlayerParent;

	public BasePlayerView VideoPlayerParent {
		get {
			return videoPlayerParent;
		}
		set {
			videoPlayerParent = value;
			this.transform.SetParent(videoPlayerParent.VideoHolder, false);
			this.transform.localPosition = videoPlayerParent.VideoHolderPosition;
			SetSize = videoPlayerParent.VideoHolderSize;
			this.StretchVideo = videoPlayerParent.StretchVideo;
			videoPlayerParent.SetVideoCall (this, MyVideoLayer);
		}
	}

	public bool IsRemoteVideo {
		set {
			// Assigning this sets the scale to (-1, -1), mirroring the holder on both axes.
			this.transform.localScale = new Vector3 (-1, -1);
		}
	}

	public Vector2 SetSize {
		set {
			mySize.sizeDelta = value;
		}
	}

    public void SwitchOffVideo(bool switchOff) {
		this.switchOffVideo = switchOff;
		gameObject.SetActive (!switchOff);
		// Re-arming StretchVideo makes the next frame resize the holder again once video is
		// switched back on.
		StretchVideo = true;
	}

	public virtual void UpdateVideoTexture(IFrame frame, FramePixelFormat format) {
		// While switched off, incoming frames keep the holder hidden rather than drawing.
		if (switchOffVideo) {
			gameObject.SetActive (false);
			return;
		}
		if (videoCallImage != null && frame != null) {
			gameObject.SetActive (true);
			//update frame
			UnityMediaHelper.UpdateTexture(frame, ref videoTexture);
			videoCallImage.texture = videoTexture;
			if (StretchVideo) {
				//resize the video
				float aspectRatio = videoTexture.width*1.0f/videoTexture.height;
				if (aspectRatio < 1.0f) {
					mySize.sizeDelta = new Vector2 (mySize.sizeDelta.x, mySize.sizeDelta.x/aspectRatio);
				} else {
					mySize.sizeDelta = new Vector2 (mySize.sizeDelta.y * aspectRatio, mySize.sizeDelta.y );
				}

				// Clearing the flag limits the resize to the first frame after each arming.
				StretchVideo = false;
			}
			// The frame is cast to RawFrame to read its rotation, which is applied around z.
			videoCallImage.transform.rotation = Quaternion.Euler(0, 0, ((RawFrame)frame).Rotation);
		} else {
			// A null frame, or a missing image, is treated as the stream ending.
			ConnectionId = ConnectionId.INVALID;
			
			gameObject.SetActive (false);
		}
	}

	public void SetupVideoCall(string videoDeviceName, bool canJoin = true) {
		
		MyVideoLayer.SetVideoDevice (videoDeviceName);

		MyVideoLayer.SetAudio (true);
		MyVideoLayer.SetVideo (true);

		//set up video resolution
		int width = 320;
		int height = 240;
		int fps = 30;
		MyVideoLayer.SetIdealResolution(width, height);
		MyVideoLayer.SetIdealFps (fps);

		MyVideoLayer.SetAutoRejoin (true, 0.1f);
		// Spectators do not show a local video preview.
		MyVideoLayer.SetShowLocalVideo (!MyVideoLayer.IsSpectator);
		MyVideoLayer.SetupCall ();

		// With canJoin false the call is only set up, and Join must be called on the layer later.
		if (canJoin) {
			MyVideoLayer.Join ();
		}
	}
	
	/// <summary>
	/// The cast assumes the image holds a Texture2D, as set by UpdateVideoTexture.
	/// </summary>
	public Texture2D GetVideoTexture {
		get {
			return (Texture2D)videoCallImage.texture;
		}
	}
}
