// Stand-in for the game engine's web request (UnityEngine.WWW) and its social API (UnityEngine.Social,
// UnityEngine.SocialPlatforms). WWW does a real GET of an http(s) or file address; it is done by the
// time a coroutine that yields it resumes. Social passes to the platform that was made active.
using System;
using System.IO;
using System.Net.Http;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public string error;
        public byte[] bytes = new byte[0];

        /// <summary>
        /// The request runs to its end inside the constructor and can block the caller for up to
        /// ten seconds, while Unity's WWW downloads in the background.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var response = client.GetAsync(uri).Result)
                {
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        /// <summary>The image's size, read from a PNG or JPEG header.</summary>
        public Texture2D texture
        {
            get
            {
                // Only width and height are set and no pixels are decoded, unlike Unity, which
                // loads the image into the texture.
                var tex = new Texture2D { name = "texture" };
                byte[] b = bytes;
                if (b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    tex.width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                    tex.height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                }
                for (int i = 2; b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 && i + 8 < b.Length; i += 2 + (b[i + 2] << 8 | b[i + 3]))
                {
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
                    {
                        tex.height = b[i + 5] << 8 | b[i + 6];
                        tex.width = b[i + 7] << 8 | b[i + 8];
                        break;
                    }
                }
                return tex;
            }
        }

        public void Dispose() { }
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}
