using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Sends an already signed Parameter to the HR portal and waits for the answer. Nothing in the
    /// request is changed here, so the signature still matches. A failed call or an answer that
    /// is not a JSON object throws; no call returns null.
    /// </summary>
    public class GETWebRequest
    {
        internal static readonly HttpClient client = new HttpClient();

        public Dictionary<string, object> sendRequest(Parameter param)
        {
            return answer(post(main.webserviceurl, param));
        }

        public Dictionary<string, object> sendRequest2(Parameter2 param)
        {
            return sendRequest(param);
        }

        /// <summary>
        /// action_name holds the photo's full address; the answer is the picture itself.
        /// </summary>
        public byte[] sendPhotoRequest(Parameter param)
        {
            return post(main.webservicephotourl, param);
        }

        internal static byte[] post(string url, object body)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            return read(client.Send(request));
        }

        /// <summary>
        /// The server's JSON object; an empty answer throws like any other bad one.
        /// </summary>
        internal static Dictionary<string, object> answer(byte[] body)
        {
            Dictionary<string, object> res = JsonConvert.DeserializeObject<Dictionary<string, object>>(Encoding.UTF8.GetString(body));
            if (res == null)
            {
                throw new InvalidDataException("The server gave an empty answer.");
            }
            return res;
        }

        internal static byte[] read(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            MemoryStream ms = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(ms);
            return ms.ToArray();
        }
    }
}
