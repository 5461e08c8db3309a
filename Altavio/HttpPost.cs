using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Altavio
{
    /// <summary>
    /// Posts a form to the server. The body is what the send delegate writes; the reply text, or the
    /// failure's text, goes to the response delegate on a background thread, as in Silverlight.
    /// </summary>
    public class HttpPost
    {
        public delegate void SendRequestDelegate(ref StreamWriter writer);
        public delegate void GetResponseDelegate(string strResponse);

        private static readonly HttpClient client = new HttpClient();
        private readonly SendRequestDelegate send;
        private readonly GetResponseDelegate response;

        public HttpPost(SendRequestDelegate send, GetResponseDelegate response)
        {
            this.send = send;
            this.response = response;
        }

        /// <summary>The URI is resolved against the address the application came from.</summary>
        public void PostRequest(string strUri, UriKind kind)
        {
            Uri uri = new Uri(Application.Current.Host.Source, new Uri(strUri, kind));
            Task.Run(() => response(Post(uri)));
        }

        private string Post(Uri uri)
        {
            try
            {
                MemoryStream body = new MemoryStream();
                StreamWriter writer = new StreamWriter(body, new UTF8Encoding(false));
                send(ref writer);
                writer.Flush();
                ByteArrayContent content = new ByteArrayContent(body.ToArray());
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                HttpResponseMessage res = client.PostAsync(uri, content).Result;
                string text = res.Content.ReadAsStringAsync().Result;
                if (!res.IsSuccessStatusCode)
                    return String.Format("The remote server returned an error: {0} {1}.", (int)res.StatusCode, res.ReasonPhrase);
                return text;
            }
            catch (Exception e)
            {
                return e.GetBaseException().Message;
            }
        }
    }
}
