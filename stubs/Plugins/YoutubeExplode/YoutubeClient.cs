// Stand-in for YoutubeExplode's YoutubeClient.TryParseVideoId (gone from the served YoutubeExplode 6.x): finds a YouTube video id.
using System.Text.RegularExpressions;

namespace YoutubeExplode
{
    public class YoutubeClient
    {
        private static readonly Regex BareId = new Regex("^[A-Za-z0-9_-]{11}$");
        private static readonly Regex[] Addresses =
        {
            new Regex(@"youtube\..+?/watch.*?[?&]v=([A-Za-z0-9_-]{11})(?![A-Za-z0-9_-])"),
            new Regex(@"youtu\.be/([A-Za-z0-9_-]{11})(?![A-Za-z0-9_-])"),
            new Regex(@"youtube\..+?/embed/([A-Za-z0-9_-]{11})(?![A-Za-z0-9_-])"),
        };

        /// <summary>The 11-character id of a watch, youtu.be or embed address, or a bare id; false otherwise.</summary>
        public static bool TryParseVideoId(string videoUrl, out string videoId)
        {
            videoId = null;
            if (string.IsNullOrWhiteSpace(videoUrl))
            {
                return false;
            }
            string text = videoUrl.Trim();
            if (BareId.IsMatch(text))
            {
                videoId = text;
                return true;
            }
            foreach (Regex address in Addresses)
            {
                Match match = address.Match(text);
                if (match.Success)
                {
                    videoId = match.Groups[1].Value;
                    return true;
                }
            }
            return false;
        }
    }
}
