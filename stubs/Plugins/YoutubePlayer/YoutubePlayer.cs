// Stand-in for the YoutubePlayer package's YoutubePlayer.YoutubePlayer component: hands the video's address to the VideoPlayer.
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Video;

namespace YoutubePlayer
{
    public class YoutubePlayer : MonoBehaviour
    {
        /// <summary>The address played when PlayVideoAsync is given none.</summary>
        public string youtubeUrl;

        private VideoPlayer videoPlayer;
        private Camera targetCamera;
        private Delegate onVideoEnd;

        public VideoPlayer VideoPlayer
        {
            get
            {
                if (videoPlayer == null)
                {
                    videoPlayer = GetComponent<VideoPlayer>();
                    if (videoPlayer == null)
                    {
                        videoPlayer = gameObject.AddComponent<VideoPlayer>();
                    }
                }
                return videoPlayer;
            }
        }

        public void SetCamera(Camera camera)
        {
            targetCamera = camera;
        }

        /// <summary>
        /// Plays the address (or youtubeUrl) once the VideoPlayer is prepared; onVideoEnd (the project's own callback
        /// type) is called when the video ends. No video is fetched or decoded here, so there is no title for onHeader
        /// and no picture size for onAspectRatio: those are not called. With no address it returns at once.
        /// </summary>
        public async Task PlayVideoAsync(string videoUrl, Delegate onHeader, Delegate onVideoEnd, Delegate onAspectRatio)
        {
            VideoPlayer player = VideoPlayer;
            string address = string.IsNullOrEmpty(videoUrl) ? youtubeUrl : videoUrl;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }
            player.url = address;
            player.loopPointReached -= OnLoopPointReached;
            this.onVideoEnd = onVideoEnd;
            player.loopPointReached += OnLoopPointReached;
            if (!player.isPrepared)
            {
                TaskCompletionSource<bool> prepared = new TaskCompletionSource<bool>();
                VideoPlayer.EventHandler onPrepared = delegate { prepared.TrySetResult(true); };
                player.prepareCompleted += onPrepared;
                player.Prepare();
                await prepared.Task;
                player.prepareCompleted -= onPrepared;
            }
            player.Play();
        }

        public void ClearVideo()
        {
            VideoPlayer player = VideoPlayer;
            player.loopPointReached -= OnLoopPointReached;
            onVideoEnd = null;
            player.Stop();
            player.url = null;
        }

        private void OnLoopPointReached(VideoPlayer source)
        {
            if (onVideoEnd != null)
            {
                onVideoEnd.DynamicInvoke();
            }
        }
    }
}
