using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ThrottleLibrary.Util;

namespace Tests
{
    /// <summary>
    /// Base of tests that use the stand-in device: the registry lives in a folder of this test
    /// run, and each test gets a fresh copy of stubs/device as the device root.
    /// </summary>
    public abstract class DeviceTest
    {
        public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        public static readonly string RegistryFolder = Path.Combine(Path.GetTempPath(), "tl-registry-" + Guid.NewGuid().ToString("N"));
        public const string KEY = "HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\";
        protected readonly string Root;

        static DeviceTest()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Repo, "stubs/browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        protected DeviceTest()
        {
            Root = Path.Combine(Path.GetTempPath(), "tl-device-" + Guid.NewGuid().ToString("N"));
            Copy(new DirectoryInfo(Path.Combine(Repo, "stubs/device")), Root);
            Environment.SetEnvironmentVariable("TL_DEVICE_ROOT", Root);
        }

        /// <summary>
        /// A runtime value, as a theme's text shows it.
        /// </summary>
        protected static string Value(string name)
        {
            return ("#$" + name + "#").ReplaceSpecial();
        }

        /// <summary>
        /// Runs the window's messages until done holds or the time passes.
        /// </summary>
        protected static void Pump(Func<bool> done, int ms = 3000)
        {
            for (int t = 0; t < ms && !done(); t += 20)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static void Copy(DirectoryInfo from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (FileInfo f in from.GetFiles())
                f.CopyTo(Path.Combine(to, f.Name));
            foreach (DirectoryInfo d in from.GetDirectories())
                Copy(d, Path.Combine(to, d.Name));
        }
    }
}
