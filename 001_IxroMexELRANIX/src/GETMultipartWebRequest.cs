using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Uploads an attachment that the caller has already packed and signed.
    /// </summary>
    public class GETMultipartWebRequest
    {
        public Dictionary<string, object> sendRequest(MultipartFormDataContent content)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, main.webserviceattachmenturl) { Content = content };
            string answer = Encoding.UTF8.GetString(GETWebRequest.read(GETWebRequest.client.Send(request)));
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(answer) ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// The file part, named "file". Callers add it without a name, so it carries its own
        /// Content-Disposition and type.
        /// </summary>
        public static StreamContent CreateFileContent(Stream stream, string fileName, string contentType)
        {
            StreamContent fileContent = new StreamContent(stream);
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"file\"", FileName = "\"" + fileName + "\"" };
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            return fileContent;
        }
    }
}
