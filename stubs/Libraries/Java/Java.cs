// Stand-in for the Java bindings of the Android API (Java.Lang, Java.IO), backed by System.IO.
using System;
using System.IO;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.IO
{
    public class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(Stream stream) { Stream = stream; }
        internal Stream Stream { get; }
    }

    public class FileNotFoundException : Exception
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class FileInputStream : Java.Lang.Object
    {
        readonly Stream stream;
        public FileInputStream(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            stream = File.OpenRead(path);
        }
        /// <summary>Returns -1 at the end of the file, as Java does.</summary>
        public int Read(byte[] buffer)
        {
            int n = stream.Read(buffer, 0, buffer.Length);
            // A zero-length buffer also gives -1 here, where Java returns 0.
            return n == 0 ? -1 : n;
        }
        protected override void Dispose(bool disposing) => stream.Dispose();
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly Stream stream;
        public FileOutputStream(FileDescriptor fd) { stream = fd.Stream; }
        public void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        protected override void Dispose(bool disposing) => stream.Flush();
    }
}
