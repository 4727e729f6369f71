// Stand-in for Cryoprison (root/jailbreak detection): looks at the phone for the usual signs of a
// rooted Android device (su binaries, superuser apps, a test-keys build) and reports each one found.
using System;
using System.Collections.Generic;

namespace Cryoprison
{
    public static class Factory
    {
        public static bool IsSupported => true;

        public static Ex.Env CreateEnvironment() => new Ex.Env();

        /// <param name="simulatorFriendly">Kept for the caller; the phone is a device, so no sign is excused as an emulator's.</param>
        public static IJailbreakDetector CreateJailbreakDetector(Ex.Env env, bool? simulatorFriendly = null) => new RootDetector(env);
    }

    public interface IJailbreakDetector
    {
        bool IsJailbroken { get; }
    }

    /// <summary>Checks the phone once, when first asked.</summary>
    sealed class RootDetector : IJailbreakDetector
    {
        static readonly string[] suPaths =
        {
            "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su",
            "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su",
        };

        readonly Ex.Env env;
        List<string> violations;

        public RootDetector(Ex.Env env) { this.env = env; }

        public bool IsJailbroken => Check().Count > 0;

        List<string> Check()
        {
            if (violations != null) return violations;
            violations = new List<string>();
            var phone = global::Phone.Phone.Current;
            foreach (var path in suPaths)
                Look("root file " + path, () => phone.DeviceFileExists(path));
            Look("build tags test-keys", () => phone.BuildTags?.Contains("test-keys") == true);
            return violations;
        }

        void Look(string sign, Func<bool> found)
        {
            try
            {
                if (!found()) return;
                violations.Add(sign);
                env?.Reporter.OnJailbreakReported?.Invoke(sign);
            }
            catch (Exception ex)
            {
                env?.Reporter.OnExceptionReported?.Invoke("Checking " + sign + " failed", ex);
            }
        }
    }
}

namespace Cryoprison.Ex
{
    public class Env
    {
        public Reporter Reporter { get; } = new Reporter();
    }

    /// <summary>Where the detector reports what it finds.</summary>
    public class Reporter
    {
        public Action<string> OnJailbreakReported { get; set; }
        public Action<string, Exception> OnExceptionReported { get; set; }
    }
}
