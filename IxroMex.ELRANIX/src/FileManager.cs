using System;
using System.IO;
using System.Threading.Tasks;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Keeps downloaded documents in the app's personal folder, under their own file names.
    /// </summary>
    public static class FileManager
    {
        public static Task<bool> ExistsAsync(string fileName)
        {
            return Task.FromResult(File.Exists(GetFilePathFromRoot(fileName)));
        }

        /// <summary>
        /// Posts the signed request to url and saves the answer's bytes as fileName. A refused
        /// download throws and saves nothing.
        /// </summary>
        public static async Task DownloadDocumentsAsync(string url, PostReqObj req, string fileName)
        {
            byte[] file = await Task.Run(() => GETWebRequest.post(url, req));
            File.WriteAllBytes(GetFilePathFromRoot(fileName), file);
        }

        public static string GetFilePathFromRoot(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);
        }
    }
}
