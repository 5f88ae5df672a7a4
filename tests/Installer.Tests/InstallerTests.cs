/*
 * Runs the built installer under Mono with stubs first on PATH and a fresh config and registry
 * directory, then checks the printed commands and the shortcut file; two tests call the library
 * directly after pointing the same variables at that directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using StaticTools;
using TransformLib;
using Xunit;

namespace Installer.Tests
{
    public class InstallerTests
    {
        private static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The trailing colon ends the directory as a PATH entry, so Run can put it in front of the
        /// inherited PATH.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(Output, "../../../../../stubs:"));
        /// <summary>
        /// A new GUID per test instance keeps each test's files and registry apart.
        /// </summary>
        private readonly string scratch = Path.Combine(Output, Guid.NewGuid().ToString());
        /// <summary>
        /// Mirrors LibToastInstaller.ShortcutPath with ApplicationData resolved under scratch.
        /// </summary>
        private string shortcut => Path.Combine(scratch, "Microsoft/Windows/Start Menu/Programs/BRIVERIA Flip.lnk");

        private string Run(string arguments, string path)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Output, "Installer.exe ") + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // An empty path argument leaves PATH as inherited, without the stubs.
            start.EnvironmentVariables["PATH"] = path + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = scratch;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = scratch;
            Process installer = Process.Start(start);
            // Only standard output is captured; reading to its end waits until the process closes
            // it.
            return installer.StandardOutput.ReadToEnd();
        }

        [Fact]
        public void Install()
        {
            string output = Run("", Stubs);

            Assert.Contains("netsh http add urlacl url=http://+:80/FilpWifiPowerManager.svc user=", output);
            Assert.Contains("ServiceRegister install", output);
            Assert.True(File.Exists(shortcut));
        }

        [Fact]
        public void Uninstall()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            File.WriteAllText(shortcut, "");

            string output = Run("u", Stubs);

            Assert.Contains("ReStoreWifiPower", output);
            Assert.EndsWith("ServiceRegister uninstall\nServiceRegister uninstall finish\n", output);
            Assert.False(File.Exists(shortcut));
        }

        [Fact]
        public void InstallWithoutNetshReportsTheError()
        {
            // Without the stubs on PATH the installer's output starts with this error text.
            Assert.StartsWith("uninstall get error:", Run("", ""));
        }

        [Fact]
        public void ExistingShortcutIsLeftAsItWas()
        {
            // Set in this process so the library resolves ApplicationData under scratch.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", scratch);
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            File.WriteAllText(shortcut, "earlier");

            Assert.False(LibToastInstaller.TryCreateToastShortcut());
            Assert.Equal("earlier", File.ReadAllText(shortcut));
        }

        [Fact]
        public void TouchPadSetsOnlyTheFlaggedDevices()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", scratch);
            const string flip = @"HKEY_LOCAL_MACHINE\SOFTWARE\BRIVERIA\Flip";
            Registry.SetValue(flip, "TouchPad0", 1);

            Tools.SetTouchPad(false, new bool[] { false, true });

            // TouchPad0 was not flagged, so its earlier 1 survives the disable call.
            Assert.Equal(1, Registry.GetValue(flip, "TouchPad0", null));
            Assert.Equal(0, Registry.GetValue(flip, "TouchPad1", null));
        }
    }
}
