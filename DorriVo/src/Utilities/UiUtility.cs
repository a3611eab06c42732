/*
 * Gathers display and environment details for the UI and for logging: it formats phone numbers,
 * measures text width, describes the OS, CPU, RAM and app version, and launches a diagnostics
 * dump. Some methods return strings. Others only set flags on the shared GlobalVariables instance
 * and return nothing, so callers must run them before reading those flags. Every method that
 * catches an exception logs it under the same entity tag and returns a fixed fallback instead of
 * throwing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Management;
using DorriVo.Common;
using Microsoft.Win32;
using System.IO;
using NORVITRO.Services;

namespace NORVITRO.Utilities
{
    public static class UiUtility
    {
        /// <summary>
        /// Every log entry written from this class carries this tag, so errors can be traced back
        /// to this class whichever method raised them.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "UiUtility"
        };

        /// <summary>
        /// Blank input is returned as is. A 10-digit number gets a "+91" prefix and is grouped as
        /// "+CC XXXXXXXXX XXXXX"; for example "9876543210" becomes "+919876543210", then
        /// 919876543210, then "+91 98765 43210". Input with non-digit characters makes
        /// Convert.ToInt64 throw FormatException, which is not caught here.
        /// </summary>
        public static string GetConvertMobileNo(string phoneNo)
        {
            if (string.IsNullOrEmpty(phoneNo)) return phoneNo;

            phoneNo = phoneNo.Length == 10 ? "+91" + phoneNo : phoneNo;

            if (!(phoneNo?.Length > 0)) return string.Empty;

            // The format has 11 digit placeholders, so any extra leading digits go into the first
            // group; a 12-digit value keeps two digits before the first space.
            return string.Format("{0:+# ##### #####}", Convert.ToInt64(phoneNo));
        }

        /// <summary>
        /// Measures how wide the text renders in Verdana at the given size, in device-independent
        /// units. It uses the visual's DPI scale so the result matches what is drawn on that
        /// monitor. Returns 0 for blank text or a null visual.
        /// </summary>
        public static double GetNameWidth(string name, int fontSize, Visual visual)
        {
            if (string.IsNullOrWhiteSpace(name) || visual == null)
                return 0;

            var formattedText = new FormattedText(
                name,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                fontSize, Brushes.White,
                VisualTreeHelper.GetDpi(visual).PixelsPerDip);

            return formattedText.Width;
        }
        
        /// <summary>
        /// Builds a string from the WMI Caption of each OS entry, then the .NET version string and
        /// a Win64/Win32 marker. On any failure it logs the error and returns "windows".
        /// </summary>
        public static string WindowsVersion()
        {
            try
            {
                var result = new StringBuilder();
                var processorName = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                foreach (var queryObj in processorName.Get())
                {
                    if (queryObj["Caption"] != null)
                        result.Append(queryObj["Caption"].ToString());
                }

                result.Append(" " + Environment.OSVersion.VersionString.ToString() +
                              " " + Convert.ToString(ServiceUtility.Is64BitOS ? "Win64" : "Win32"));

                return result.ToString();
            }
            catch (Exception ex)
            {   // Log the exception
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(WindowsVersion));
            }

            return "windows";
        }

        /// <summary>
        /// Reads the name of the first CPU from the hardware description key. If the key or value
        /// is missing, or reading fails, only the "Processor: " prefix is returned.
        /// </summary>
        public static string GetProcessorInfo()
        {
            var appendedString = "Processor: ";
            try
            {
                var registryKey = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0", RegistryKeyPermissionCheck.ReadSubTree);
                if (registryKey != null && registryKey.GetValue("ProcessorNameString") != null)
                    appendedString += registryKey.GetValue("ProcessorNameString");
            }
            catch (Exception ex)
            {   // Log the exception
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(GetProcessorInfo));
            }
            return appendedString;
        }

        /// <summary>
        /// Returns the file version stamped on the executing assembly's file. This may be null if
        /// the file has no version resource, and is an empty string after an exception.
        /// </summary>
        public static string GetAppVersion()
        {
            try
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                return fvi?.FileVersion;
            }
            catch (Exception ex)
            {   // Log the exception
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(GetAppVersion));
            }
            return string.Empty;
        }

        /// <summary>
        /// Only the first Win32_ComputerSystem instance is read.
        /// </summary>
        public static string GetRAMsize()
        {
            try
            {
                var win32ComputerSystemInfo = new ManagementClass("Win32_ComputerSystem");
                var win32ComputerSystemInfoInstances = win32ComputerSystemInfo.GetInstances();
                var enm = win32ComputerSystemInfoInstances.GetEnumerator();
                enm.MoveNext();
                var win32ComputerSystemInfoObj = enm.Current;
                if (win32ComputerSystemInfoObj != null)
                {
                    // The bytes are divided by 1048576 and then by 1024, giving GiB rounded to a
                    // whole number; for example 16,000,000,000 bytes gives 14.90, so "RAM:15 GB".
                    // Math.Round's default rounds exact .5 values to the nearest even number.
                    var win32TotalPhysicalMemory =
                        Math.Round(Convert.ToDouble(win32ComputerSystemInfoObj.Properties["TotalPhysicalMemory"].Value) /
                            1048576.00 / 1024);
                    return "RAM:" + Convert.ToString(win32TotalPhysicalMemory) + " GB";
                }
            }
            catch (Exception ex)
            {   // Log the exception
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(GetRAMsize));
            }

            // This is returned when there is no instance or an exception was logged.
            return "RAMsize";

        }

        /// <summary>
        /// Sets EdgeBetaAvailable according to whether an EdgeUpdate key has a non-blank Path
        /// value.
        /// </summary>
        public static void EdgeBrowserInstalled()
        {
            try
            {
                // The flag is cleared first so that a failure partway through leaves it false
                // rather than stale.
                GlobalVariables.Instance.EdgeBetaAvailable = false;

                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                       .OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate"))
                {
                    GlobalVariables.Instance.EdgeBetaAvailable = WebViewKeyExists(ndpKey);
                }

                // This key is read through the 32-bit view, which on 64-bit Windows redirects to
                // the same WOW6432Node location as the lookup above. Each lookup assigns the flag
                // in turn, so this one sets the final value.
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                       .OpenSubKey(@"SOFTWARE\Microsoft\EdgeUpdate"))
                {
                    GlobalVariables.Instance.EdgeBetaAvailable = WebViewKeyExists(ndpKey);
                }
            }
            catch (Exception ex)
            {
                // Log the exception
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "EdgeBrowserInstalled");
            }
        }

        /// <summary>
        /// A missing key and a Path value that is empty or only whitespace are both treated as "not
        /// present".
        /// </summary>
        private static bool WebViewKeyExists(RegistryKey ndpKey)
        {
            if (ndpKey == null) return false;

            var updateValue = ndpKey.GetValue("Path")?.ToString()?.Trim();
            return !string.IsNullOrEmpty(updateValue);
        }

        /// <summary>
        /// Probes four hive/view combinations in order and stops at the first install key that
        /// marks this process's folder as installed. The stopping is enforced in
        /// CheckMsiInstallKey.
        /// </summary>
        public static void MsiInstalled()
        {
            try
            {
                // The flag is reset before probing because CheckMsiInstallKey skips all work once
                // the flag is true.
                GlobalVariables.Instance.MsiInstalled = false;

                // So in 32 bit code this is what you'll get (32 bit hive):
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)
                           .OpenSubKey(@"Software\Taltalix Platforms Limited\DorriVo"))
                {
                    CheckMsiInstallKey(ndpKey , RegistryHive.LocalMachine , RegistryView.Default);
                }

                // And here is what you'll get in 64 bit code (64 bit hive).
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                           .OpenSubKey(@"Software\Taltalix Platforms Limited\DorriVo"))
                {
                    CheckMsiInstallKey(ndpKey , RegistryHive.LocalMachine , RegistryView.Registry64);
                }

                // So in 32 bit code this is what you'll get (32 bit hive):
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)
                           .OpenSubKey(@"Software\Taltalix Platforms Limited\DorriVo"))
                {
                    CheckMsiInstallKey(ndpKey , RegistryHive.CurrentUser , RegistryView.Registry64);
                }

                // And here is what you'll get in 64 bit code (64 bit hive).
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)
                           .OpenSubKey(@"Software\Taltalix Platforms Limited\DorriVo"))
                {
                    CheckMsiInstallKey(ndpKey , RegistryHive.CurrentUser , RegistryView.Registry64);
                }
            }
            catch (Exception ex)
            {
                // Log the exception
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "MsiInstalled");
            }
        }

        /// <summary>
        /// The hive and view are used only for logging. It returns early on a null key or once a
        /// match has been found, so the order of the caller's probes decides which key wins.
        /// </summary>
        private static void CheckMsiInstallKey(RegistryKey ndpKey, RegistryHive registryHive, RegistryView registryView)
        {
            if (ndpKey == null || GlobalVariables.Instance.MsiInstalled) return;

            var registryValue = ndpKey.GetValue("Path")?.ToString()?.Trim();
            // If InstallType is absent, "1" is used.
            var installTypeValue = ndpKey.GetValue("InstallType")?.ToString() ?? "1";

            // Directory.Exists returns false for a null or missing Path, so nothing is updated in
            // that case.
            if (Directory.Exists(registryValue))
            {
                var currentProcessPath = GlobalVariables.Instance.AssemblyDirectoryPath.Trim();
                Logger.Instance.Info(_entityIdentification, $"Registry Key Path : {registryValue} ", true, nameof(CheckMsiInstallKey));
                Logger.Instance.Info(_entityIdentification, $"Current Process  Path : {currentProcessPath} ", true, nameof(CheckMsiInstallKey));

                // This is an ordinal substring test: the registered path must contain this
                // process's directory text exactly. InstallType is still stored when there is no
                // match, and a later probe may overwrite it.
                GlobalVariables.Instance.MsiInstalled = registryValue.Contains(currentProcessPath);
                GlobalVariables.Instance.InstallType = installTypeValue;
                Logger.Instance.Info(_entityIdentification, $"Current Process  Path : {currentProcessPath} InstallType {installTypeValue} registryHive {registryHive} registryView {registryView}", true, nameof(CheckMsiInstallKey));
            }
        }

        /// <summary>
        /// Runs dxdiag through a hidden cmd.exe window, asking for a text report at a fixed
        /// ProgramData path with the bitness flag matching the OS. It does not wait for the
        /// process, so the file appears some time after this method returns. Start failures are
        /// logged.
        /// </summary>
        public static void GenerateDxDialogFile()
        {
            try
            {
                Process foo = new Process();
                ProcessStartInfo fooStartInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Arguments = "/C dxdiag /dontskip /whql:off " +
                                "/" + (ServiceUtility.Is64BitOS ? "64bit" : "32bit") +
                                " /t C:\\ProgramData\\NORVITRO\\dxdiag.txt"
                };
                foo.StartInfo = fooStartInfo;
                foo.Start();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "GenerateDxDialogFile");
            }
        }
    }
}
