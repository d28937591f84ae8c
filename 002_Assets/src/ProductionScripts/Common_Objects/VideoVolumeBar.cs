using CommonLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Volume slider of a video (CustomVideoPlayer, the opponent's video in ProfileViewPopUp).
/// </summary>
public class VideoVolumeBar : MonoBehaviour
{
    [SerializeField]
    private Slider volumeSlider;

    private CommonUtils.GenericCallbackWithData volumeChangeCallback;

    /// <summary>
    /// Called with the new volume (float, 0 to 1) when the user moves the slider.
    /// </summary>
    public CommonUtils.GenericCallbackWithData VolumeChangeCallback
    {
        set { volumeChangeCallback = value; }
    }

    public void SetVolume(float volume)
    {
        volumeSlider.value = volume;
    }

    /// <summary>
    /// Raised when the slider's value changes.
    /// </summary>
    public void OnVolumeChange(float volume)
    {
        if (volumeChangeCallback != null)
        {
            volumeChangeCallback(volume);
        }
    }
}
