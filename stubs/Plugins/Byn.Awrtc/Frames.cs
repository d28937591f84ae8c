// Stand-in for the WebRTC Video Chat asset's frames (Byn.Awrtc: IFrame, RawFrame, FramePixelFormat, ConnectionId).
using System;

namespace Byn.Awrtc
{
    public enum FramePixelFormat
    {
        Invalid = 0,
        ABGR = 1,
    }

    public interface IFrame : IDisposable
    {
        byte[] Buffer { get; }
        int Width { get; }
        int Height { get; }
        int Rotation { get; }
        FramePixelFormat Format { get; }
    }

    public abstract class RawFrame : IFrame
    {
        public abstract byte[] Buffer { get; }
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract int Rotation { get; }
        public abstract FramePixelFormat Format { get; }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>A frame whose pixels are held in a byte array (4 bytes a pixel in ABGR).</summary>
    public class BufferedFrame : RawFrame
    {
        private readonly byte[] buffer;
        private readonly int width;
        private readonly int height;
        private readonly int rotation;
        private readonly FramePixelFormat format;

        public BufferedFrame(byte[] buffer, int width, int height, FramePixelFormat format, int rotation)
        {
            this.buffer = buffer;
            this.width = width;
            this.height = height;
            this.format = format;
            this.rotation = rotation;
        }

        public override byte[] Buffer { get { return buffer; } }
        public override int Width { get { return width; } }
        public override int Height { get { return height; } }
        public override int Rotation { get { return rotation; } }
        public override FramePixelFormat Format { get { return format; } }
    }

    public struct ConnectionId : IEquatable<ConnectionId>
    {
        public static readonly ConnectionId INVALID = new ConnectionId(-1);

        public short id;

        public ConnectionId(short id)
        {
            this.id = id;
        }

        public bool IsValid()
        {
            return id != INVALID.id;
        }

        public bool Equals(ConnectionId other)
        {
            return id == other.id;
        }

        public override bool Equals(object obj)
        {
            return obj is ConnectionId && Equals((ConnectionId)obj);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public static bool operator ==(ConnectionId a, ConnectionId b)
        {
            return a.id == b.id;
        }

        public static bool operator !=(ConnectionId a, ConnectionId b)
        {
            return a.id != b.id;
        }

        public override string ToString()
        {
            return id.ToString();
        }
    }
}
