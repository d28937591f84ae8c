// Stand-in for Unity's AudioSource and AudioClip: no sound is played; the source keeps its clip and loop setting.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
        }
    }
}
