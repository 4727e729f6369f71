// Stand-in for the Android API (Mono.Android): Android.OS and Android.Runtime members the head calls.
using System;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>Killing the app's own process ends the phone.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == Environment.ProcessId) Phone.Phone.Current?.Quit();
        }
    }

    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }
        public void Cancel() { IsCanceled = true; }
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        public ParcelFileDescriptor(Java.IO.FileDescriptor fd) { FileDescriptor = fd; }
        public Java.IO.FileDescriptor FileDescriptor { get; }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are final in this build; there is nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}
