/*
 * Tests PlatformInfoHelper end to end by starting the DeviceInfo example in a child process and
 * checking the lines it prints. RunDeviceInfo makes a registry folder for the run and can add an
 * ident key to it. It then sets the COREDLL_ variables, runs the program and returns its non-empty
 * output lines. Each theory varies one input (screen size, version string, platform name or ident
 * values) and checks the matching labelled lines.
 */
using System;
using System.Diagnostics;
using System.IO;

using Xunit;

namespace Helper.Tests
{
    //----------------------------------------------------
    // Description: Each case runs the DeviceInfo example in a process of its own, under Xvfb at
    // the given screen size, with the coredll.dll stand-in and a registry folder of its own,
    // since the helper keeps its answers for the life of a process.
    //----------------------------------------------------
    public class PlatformInfoHelperTests
    {
        private static string[] RunDeviceInfo(string screen, string version, string platformName,
            string origName, string deviceModel)
        {
            string bin = AppContext.BaseDirectory;
            // A random folder name keeps each run's registry apart from every other run.
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(registry);

            // With both values null no ident key is written, which the CE case expecting UnKnow
            // relies on.
            if (origName != null || deviceModel != null)
            {
                string ident = Path.Combine(registry, "LocalMachine", "ident");
                Directory.CreateDirectory(ident);
                // Values go into the XML without escaping, so test inputs must not contain markup
                // characters.
                File.WriteAllText(Path.Combine(ident, "values.xml"), "<values>" +
                    (origName == null ? "" : "<value name=\"OrigName\" type=\"string\">" + origName + "</value>") +
                    (deviceModel == null ? "" : "<value name=\"DeviceModel\" type=\"string\">" + deviceModel + "</value>") +
                    "</values>");
            }

            // With -a, xvfb-run picks a free display; a screen of "240x320" becomes "-screen 0
            // 240x320x24", a 24-bit display of that size.
            ProcessStartInfo psi = new ProcessStartInfo("xvfb-run",
                "-a -s \"-screen 0 " + screen + "x24\" mono \"" + Path.Combine(bin, "DeviceInfo.exe") + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            // Points the loader at the stubs folder, four directories above the test output
            // folder.
            psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "stubs"));
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            // Both are removed first so values from the runner's own environment cannot reach
            // cases that pass null.
            psi.EnvironmentVariables.Remove("COREDLL_VERSION");
            psi.EnvironmentVariables.Remove("COREDLL_PLATFORM_NAME");
            if (version != null) psi.EnvironmentVariables["COREDLL_VERSION"] = version;
            if (platformName != null) psi.EnvironmentVariables["COREDLL_PLATFORM_NAME"] = platformName;

            using (Process p = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps a full pipe from stalling the child.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // The folder is deleted before the exit code is checked, so a failing run still
                // removes it.
                Directory.Delete(registry, true);
                Assert.Equal(0, p.ExitCode);
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Theory]
        [InlineData("240x320", "QVGA")]
        [InlineData("640x480", "VGA")]
        [InlineData("800x600", "UnKnow")]
        public void ScreenClassComesFromThePrimaryScreenSize(string screen, string expected)
        {
            Assert.Contains("Screen: " + expected, RunDeviceInfo(screen, "6.0", null, null, null));
        }

        [Theory]
        [InlineData("5.2.19202", "WM_6_1", "WM")]
        [InlineData("5.2.21234", "WM_6_5", "WM")]
        [InlineData("5.1", "UnKnow", "UnKnow")]
        [InlineData("6.0", "CE_6_0", "CE")]
        [InlineData(null, "UnKnow", "UnKnow")]
        public void PlatformComesFromTheVersion(string version, string platform, string family)
        {
            // "5.2.19202" and "5.2.21234" should give WM_6_1 and WM_6_5, while "5.1" and an unset
            // version should both give UnKnow.
            string[] lines = RunDeviceInfo("240x320", version, null, null, null);

            Assert.Contains("Platform: " + platform, lines);
            Assert.Contains("Family: " + family, lines);
        }

        [Theory]
        [InlineData(" CP30 ", "CP30")]
        [InlineData("9200", "HummingBird")]
        [InlineData("cp30", "UnKnow")]
        public void ProductOnWMComesFromThePlatformName(string platformName, string product)
        {
            // The cases expect surrounding spaces to be ignored but letter case to matter: " CP30
            // " gives CP30, while "cp30" gives UnKnow.
            string[] lines = RunDeviceInfo("240x320", "5.2.19202", platformName, null, null);

            Assert.Contains("Product ID: " + product, lines);
            Assert.Contains("Product name: " + product, lines);
        }

        [Theory]
        [InlineData("SDP4430", null, "CP55")]
        [InlineData(null, "CPT9400", "CPT9400CE")]
        [InlineData(null, null, "UnKnow")]
        public void ProductOnCEComesFromTheIdentKey(string origName, string deviceModel, string product)
        {
            // Version 6.0 puts the run on the CE path, where the product comes from OrigName or
            // DeviceModel.
            string[] lines = RunDeviceInfo("240x320", "6.0", null, origName, deviceModel);

            Assert.Contains("Product ID: " + product, lines);
            Assert.Contains("Product name: " + product, lines);
        }
    }
}
