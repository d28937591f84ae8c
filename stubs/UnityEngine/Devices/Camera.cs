// Stand-in for Unity's Camera: nothing is rendered; Camera.main and Camera.current are the first live, enabled camera.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        public Camera()
        {
            cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(camera => camera == null); // destroyed
                return cameras.Find(camera => camera.enabled);
            }
        }

        /// <summary>The camera that renders: there is no render pass, so the main one.</summary>
        public static Camera current => main;
    }
}
