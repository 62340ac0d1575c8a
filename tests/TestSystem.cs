using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A SYSTEMDIR of the test's own: a new folder, written to the registry value that every
    /// path of the system starts at (HKLM\SOFTWARE\GARNENO\SYSTEM\SYSTEMDIR).
    /// </summary>
    public static class TestSystem
    {
        public static string NewSystemDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "garneno-test-" + Guid.NewGuid().ToString("N").Substring(0, 8)) + "/";
            Directory.CreateDirectory(dir);
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GARNENO\\SYSTEM"))
                rk.SetValue("SYSTEMDIR", dir);
            return dir;
        }
    }
}
