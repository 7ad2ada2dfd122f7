// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A real HTTP request run in the background (GET, or POST of a form); a coroutine that yields
    /// it resumes once isDone.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;
        byte[] data;
        string failure;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(() => Fetch(postData));
        }

        public string url { get; }
        public bool isDone { get { return done; } }

        /// <summary>Null when the request succeeded.</summary>
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? data : null; } }
        public string text { get { return done && data != null ? Encoding.UTF8.GetString(data) : ""; } }

        /// <summary>
        /// Never uses the downloaded bytes and ignores both flags, unlike Unity, which builds the
        /// clip from the downloaded audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) { return AudioClip.Create(url, 0f); }

        /// <summary>
        /// Does nothing, so an unfinished request keeps running, unlike Unity, where Dispose aborts
        /// the download.
        /// </summary>
        public void Dispose() { }

        async Task Fetch(byte[] postData)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null)
                {
                    response = await client.GetAsync(url);
                }
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    response = await client.PostAsync(url, content);
                }
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }
    }

    /// <summary>Fields posted as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }
}
