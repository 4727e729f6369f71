/*
 * Prints an existing file by copying its bytes unchanged to the destination the print framework
 * supplies. The framework first calls OnLayout, which names the document after _fileName or
 * reports cancellation. It then calls OnWrite, which streams the file at _filePath and reports
 * either success or the exception message.
 */
using System;
using Android.Print;
using Java.IO;
using Android.OS;

namespace IxroMex.ELRANIX.Droid
{
    public class FilePrintDocumentAdapter : PrintDocumentAdapter
    {
        private readonly string _fileName;
        /// <summary>
        /// Read only in OnWrite, so the file must exist at print time; otherwise OnWriteFailed
        /// receives the exception message.
        /// </summary>
        private readonly string _filePath;

        public FilePrintDocumentAdapter(string fileName, string filePath)
        {
            _fileName = fileName;
            _filePath = filePath;
        }

        /// <summary>
        /// Reports one document of unknown page count; passing true asks the framework to call
        /// OnWrite again after any layout change.
        /// </summary>
        public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes,
            CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras)
        {
            if (cancellationSignal.IsCanceled)
            {
                callback.OnLayoutCancelled();
                return;
            }

            callback.OnLayoutFinished(
                new PrintDocumentInfo.Builder(_fileName)
                    .SetContentType(PrintContentType.Document)
                    .Build(),
                true);
        }

        public override void OnWrite(PageRange[] pages, ParcelFileDescriptor destination,
            CancellationSignal cancellationSignal, WriteResultCallback callback)
        {
            try
            {
                // The using blocks close both streams before either callback runs, even when
                // copying throws.
                using (var input = new FileInputStream(_filePath))
                using (var output = new FileOutputStream(destination.FileDescriptor))
                {
                    // A 2500-byte file takes reads of 1024, 1024 and 452 bytes; the next Read
                    // returns -1, which ends the loop.
                    var buffer = new byte[1024];
                    int length;
                    while ((length = input.Read(buffer)) > 0)
                    {
                        output.Write(buffer, 0, length);
                    }
                }

                // Reports all pages written, whatever page ranges were requested.
                callback.OnWriteFinished(new[] { PageRange.AllPages });
            }
            catch (FileNotFoundException e)
            {
                callback.OnWriteFailed(e.Message);
            }
            catch (Exception e)
            {
                callback.OnWriteFailed(e.Message);
            }
        }
    }

}
