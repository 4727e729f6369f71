using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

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
            return GETWebRequest.answer(GETWebRequest.read(GETWebRequest.client.Send(request)));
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
