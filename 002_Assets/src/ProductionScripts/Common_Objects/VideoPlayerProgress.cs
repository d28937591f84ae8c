using UnityEngine;

/// <summary>
/// Progress bar of the CustomVideoPlayer's video.
/// </summary>
public class VideoPlayerProgress : MonoBehaviour
{
}
