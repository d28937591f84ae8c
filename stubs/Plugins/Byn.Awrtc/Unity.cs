// Stand-in for the WebRTC Video Chat asset's Unity side (Byn.Awrtc.Unity: UnityCallFactory, UnityMediaHelper): one stand-in camera; calls meet through the local signalling.
using System;
using UnityEngine;

namespace Byn.Awrtc.Unity
{
    public class UnityCallFactory
    {
        private static readonly UnityCallFactory instance = new UnityCallFactory();

        /// <summary>The one video device here.</summary>
        public const string StandInCameraName = "Stand-in camera";

        public static UnityCallFactory Instance { get { return instance; } }

        /// <summary>Nothing to load here: always succeeds, at once.</summary>
        public static void EnsureInit(Action onSuccess, Action<string> onFailure)
        {
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        public ICall Create(NetworkConfig config = null)
        {
            return new StandInCall(config);
        }

        public string[] GetVideoDevices()
        {
            return new string[] { StandInCameraName };
        }

        public bool CanSelectVideoDevice()
        {
            return true;
        }
    }

    public static class UnityMediaHelper
    {
        /// <summary>Copies the frame's ABGR pixels into the texture, making a new one when it is missing or of another size.</summary>
        public static bool UpdateTexture(IFrame frame, ref Texture2D texture)
        {
            if (frame == null || frame.Format != FramePixelFormat.ABGR)
            {
                return false;
            }
            if (texture == null || texture.width != frame.Width || texture.height != frame.Height)
            {
                texture = new Texture2D(frame.Width, frame.Height);
            }
            byte[] buffer = frame.Buffer;
            Color32[] pixels = new Color32[frame.Width * frame.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(buffer[i * 4], buffer[i * 4 + 1], buffer[i * 4 + 2], buffer[i * 4 + 3]);
            }
            texture.SetPixels32(pixels);
            texture.Apply();
            return true;
        }
    }
}
