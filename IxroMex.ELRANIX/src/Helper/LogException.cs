using System;
using System.Threading.Tasks;

namespace IxroMex.ELRANIX.Helper
{
    public static class LogException
    {
        /// <summary>
        /// Observing Exception marks a faulted task's error as handled, so it is not raised as
        /// unobserved; each inner error is written to the debug output.
        /// </summary>
        public static void LogExceptions(this Task task)
        {

            task.ContinueWith(t =>
           {
               foreach (var ex in t.Exception.Flatten().InnerExceptions)
               {
                   HRHelper.printMsg(ex.Message);
               }
           }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
