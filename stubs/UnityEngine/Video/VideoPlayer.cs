// Stand-in for Unity's UnityEngine.Video.VideoPlayer: no video is decoded, so a video has no frames (no texture) and
// a length of 0. Prepare or Play with a url makes the player prepared on the next frame (prepareCompleted); while it
// plays, its time runs with the frames, and at its length (so at once) it reaches its end (loopPointReached) and stops.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool preparing;
        private bool hooked;
        private double playTime;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public string url { get; set; }

        public Texture texture => null;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double length => 0;

        public double time
        {
            get { return playTime; }
            set { playTime = value < 0 ? 0 : value; }
        }

        public void Prepare()
        {
            if (!isPrepared && !preparing && !string.IsNullOrEmpty(url))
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
            if (!string.IsNullOrEmpty(url))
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
