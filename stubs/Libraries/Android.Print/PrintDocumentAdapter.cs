// Stand-in for the Android API (Mono.Android): the printing framework types FilePrintDocumentAdapter uses.
using Android.OS;

namespace Android.Print
{
    public enum PrintContentType { Document = 0, Photo = 1 }

    public class PrintAttributes : Java.Lang.Object { }

    public class PageRange : Java.Lang.Object
    {
        public static readonly PageRange AllPages = new PageRange(0, int.MaxValue);
        public PageRange(int start, int end) { Start = start; End = end; }
        public int Start { get; }
        public int End { get; }
    }

    public class PrintDocumentInfo : Java.Lang.Object
    {
        public string Name { get; private set; }
        public PrintContentType ContentType { get; private set; }

        public class Builder
        {
            readonly PrintDocumentInfo info = new PrintDocumentInfo();
            public Builder(string name) { info.Name = name; }
            public Builder SetContentType(PrintContentType type) { info.ContentType = type; return this; }
            public PrintDocumentInfo Build() => info;
        }
    }

    public abstract class PrintDocumentAdapter : Java.Lang.Object
    {
        public abstract void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras);
        public abstract void OnWrite(PageRange[] pages, ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback);

        public class LayoutResultCallback : Java.Lang.Object
        {
            /// <summary>
            /// These callbacks keep what they are given in Info, Cancelled, Pages and Error so a
            /// caller can read the outcome; Android's callbacks have no such properties.
            /// </summary>
            public PrintDocumentInfo Info { get; private set; }
            public bool Cancelled { get; private set; }
            public virtual void OnLayoutFinished(PrintDocumentInfo info, bool changed) { Info = info; }
            public virtual void OnLayoutCancelled() { Cancelled = true; }
        }

        public class WriteResultCallback : Java.Lang.Object
        {
            public PageRange[] Pages { get; private set; }
            public string Error { get; private set; }
            public virtual void OnWriteFinished(PageRange[] pages) { Pages = pages; }
            public virtual void OnWriteFailed(string error) { Error = error; }
        }
    }
}
