// Stand-in for Unity's UnityEngine.Video.VideoPlayer and VideoClip: no video is decoded, so a video has no frames (no
// texture), and its length comes from a setting: UNITY_VIDEO_LENGTH, in seconds, for every url and clip (0 when unset).
// Prepare or Play with a url or a clip makes the player prepared on the next frame (prepareCompleted), with its length;
// while it plays, its time runs with the frames (Pause holds it, setting time seeks within the length), and at its
// length it reaches its end (loopPointReached) and stops.
using System;
using System.Globalization;

namespace UnityEngine.Video
{
    /// <summary>A video file of the project's assets (set in a prefab): its length is the setting's.</summary>
    public sealed class VideoClip : Object
    {
        public double length => VideoPlayer.SettingLength;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool preparing;
        private bool hooked;
        private double playTime;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        /// <summary>The length of every video, in seconds: UNITY_VIDEO_LENGTH, 0 when unset.</summary>
        public static double SettingLength
        {
            get
            {
                double seconds;
                return double.TryParse(Environment.GetEnvironmentVariable("UNITY_VIDEO_LENGTH"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 0;
            }
        }

        public string url { get; set; }

        public VideoClip clip { get; set; }

        public Texture texture => null;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        // known once prepared, as in Unity
        public double length => isPrepared ? (clip != null && string.IsNullOrEmpty(url) ? clip.length : SettingLength) : 0;

        public double time
        {
            get { return playTime; }
            set { playTime = value < 0 ? 0 : isPrepared && value > length ? length : value; }
        }

        private bool HasSource => !string.IsNullOrEmpty(url) || clip != null;

        public void Prepare()
        {
            if (!isPrepared && !preparing && HasSource)
            {
                preparing = true;
                if (!hooked)
                {
                    hooked = true;
                    StandIn.FrameUpdate += OnFrame;
                }
            }
        }

        public void Play()
        {
            if (HasSource)
            {
                Prepare();
                isPlaying = true;
            }
        }

        public void Pause()
        {
            Prepare();
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            preparing = false;
            playTime = 0;
        }

        private void OnFrame()
        {
            if (this == null || (!preparing && !isPrepared))
            {
                hooked = false; // destroyed or stopped
                StandIn.FrameUpdate -= OnFrame;
                return;
            }
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (isPlaying)
            {
                playTime += Time.deltaTime;
                if (playTime >= length)
                {
                    playTime = length;
                    isPlaying = false;
                    loopPointReached?.Invoke(this);
                }
            }
        }
    }
}
