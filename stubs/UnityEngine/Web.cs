// Stand-in of Unity's WWW and WWWForm (real HTTP, done synchronously in the constructor): plain replacement, Unity can't run here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
            => files.Add((fieldName, contents, fileName, mimeType));

        // url-encoded, or multipart/form-data once binary data was added
        internal HttpContent ToContent()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multi = new MultipartFormDataContent();
            foreach (var f in fields) multi.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (var f in files)
            {
                var part = new ByteArrayContent(f.data);
                if (MediaTypeHeaderValue.TryParse(f.mimeType, out var mt)) part.Headers.ContentType = mt;
                multi.Add(part, f.field, f.fileName);
            }
            return multi;
        }
    }

    // GET without a form, POST with one. error: the transport failure, or "<code> <reason>" for a non-2xx answer.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                using var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) request.Content = form.ToContent();
                using var response = client.Send(request);
                using var body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                bytes = body.ToArray();
                if (!response.IsSuccessStatusCode) error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);

        // The answer is read whole in the constructor: nothing is left open to release.
        public void Dispose() { }
    }
}
