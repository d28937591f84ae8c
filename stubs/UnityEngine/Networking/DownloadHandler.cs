// Stand-in for Unity's UnityEngine.Networking download handlers: the body of a UnityWebRequest, kept as a texture or written to a file.
using System.IO;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        /// <summary>Takes a piece of the body (called from the request's task).</summary>
        internal abstract void ReceiveData(byte[] data, int length);

        /// <summary>The body has all arrived, or the request ended.</summary>
        internal virtual void CompleteContent() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private readonly MemoryStream body = new MemoryStream();
        private Texture2D decoded;

        /// <summary>The body decoded as an image (on first use).</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded == null)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(body.ToArray());
                }
                return decoded;
            }
        }

        internal override void ReceiveData(byte[] data, int length)
        {
            body.Write(data, 0, length);
        }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string path;
        private FileStream file;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
        }

        internal override void ReceiveData(byte[] data, int length)
        {
            if (file == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                file = new FileStream(path, FileMode.Create, FileAccess.Write);
            }
            file.Write(data, 0, length);
        }

        internal override void CompleteContent()
        {
            file?.Dispose();
            file = null;
        }
    }
}
