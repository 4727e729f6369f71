// Stand-in for Plugin.Media (Xam.Plugin.Media): picking a photo asks the phone for a file, which
// answers with its full path, or null when the user cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();

        sealed class PhoneMedia : IMedia
        {
            public bool IsPickPhotoSupported => true;

            public async Task<MediaFile> PickPhotoAsync()
            {
                string path = await global::Phone.Phone.Current.PickFile();
                return path == null ? null : new MediaFile(path);
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync();
    }

    /// <summary>A picked file. Every GetStream call opens the file anew; Dispose does not close streams already handed out.</summary>
    public sealed class MediaFile : IDisposable
    {
        bool disposed;

        internal MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream()
        {
            if (disposed) throw new ObjectDisposedException(nameof(MediaFile));
            return File.OpenRead(Path);
        }

        public void Dispose() { disposed = true; }
    }
}
