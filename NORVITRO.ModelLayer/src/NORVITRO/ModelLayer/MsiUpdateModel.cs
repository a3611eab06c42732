/*
 * Drives an external updater executable in the assembly directory to check for and install
 * application updates. VersionCheck sets a busy flag, starts a WinForms timer and runs
 * CheckForUpdates on a background task. CheckForUpdates launches the updater with check options,
 * waits for it to exit, derives UpdateAvailable from the exit code and raises
 * OnUpdateCheckCompleted. The busy flag is cleared when the check finishes or when the timer
 * ticks. BeginUpdate launches the updater with upgrade options and does not wait for it. Both
 * option builders can point the updater at an internal or enterprise feed URL, chosen from the
 * user profile and rollout settings.
 */
using DorriVo.Common;
using DorriVo.Constant;
using NORVITRO.Services;
using NORVITRO.ModelLayer.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Timer = System.Windows.Forms.Timer;

namespace NORVITRO.ModelLayer
{
    public class MsiUpdateModel : BaseModel, IVersionUpdateModel
    {
        public bool UpdateAvailable { get; private set; }
        public bool InstallationCompleted { get; private set; }
        public event OnUpdateCheckCompleted OnUpdateCheckCompleted;
        /// <summary>
        /// Format template: {0} receives GlobalInstance.DomainName and {1} the feed name, either
        /// "internal" or "enterprise".
        /// </summary>
        private readonly string _updateUrl = "{0}/download/windows/updates/{1}/dorrivoupdater.ini";
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(MsiUpdateModel) };
        private Timer _versionCheckTimer;
        /// <summary>
        /// True while a check is in progress. It is cleared in CheckForUpdates' finally block or by
        /// the timer tick, so a check that never returns blocks new checks for at most one
        /// four-minute interval.
        /// </summary>
        private bool _isUpdateCheckStarted;
        /// <summary>
        /// Ensures the two updater configuration calls in EnableLogging run only once per instance.
        /// </summary>
        private bool _isLoggingEnabled;
        private readonly string _assemblyDirectoryPath;
        private readonly string _msiUpdaterFilePath;

        public MsiUpdateModel()
        {
            _assemblyDirectoryPath = GlobalInstance.AssemblyDirectoryPath;
            _msiUpdaterFilePath = _assemblyDirectoryPath + "\\DorriVoUpdater.exe";
        }

        /// <summary>
        /// Check For Application Update
        /// </summary>
        public void VersionCheck(bool updateRequired = true)
        {
            try
            {
                if (!_isUpdateCheckStarted)
                {
                    Logger.Instance.Info(_entityIdentification, "Update Avaiable Check Started");
                    InitVersionCheckTimer();
                    // The flag is set before the task is queued, so a second call arriving before
                    // the task runs logs a warning instead of starting a parallel check.
                    _isUpdateCheckStarted = true;
                    // Runs off the calling thread because CheckForUpdates blocks until the updater
                    // process exits.
                    Task.Factory.StartNew(() =>
                    {
                        CheckForUpdates();
                    });
                }
                else
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Update check in progress {_isUpdateCheckStarted}");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Updates, GAConstants.GA_TakeVersionUpdate, ex);
            }
        }

        /// <summary>
        /// Begin the update
        /// </summary>
        public void BeginUpdate()
        {
            try
            {
                InstallationCompleted = false;
                // InstallationCompleted becomes true as soon as the upgrade process has been
                // launched. It is not set when the app is not an MSI install or the updater file
                // is missing.
                if (GlobalInstance.MsiInstalled && StartUpgrade())
                {
                    InstallationCompleted = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification,
                    "VersionUpdateModel BeginUpdate : " + ex);
            }
        }
        /// <summary>
        /// cancel update
        /// </summary>
        public void CancelUpdate()
        {
        }

        private void CheckForUpdates()
        {
            try
            {
                // The updater is skipped when MSI updates are hidden or a call is active.
                // Subscribers are still notified, with UpdateAvailable false.
                if (GlobalInstance.ShowMSIUpdate && !GlobalInstance.CallIsOn)
                {
                    EnableLogging();

                    var updaterProcess = StartUpdaterProcess(_msiUpdaterFilePath, GetCheckUpdateProcessOptions(), true);
                    // Only exit code 0 counts as an update being available; every other code is
                    // treated as no update.
                    UpdateAvailable = updaterProcess.ExitCode == 0;
                    OnUpdateCheckCompleted?.Invoke();

                    // Nonzero exit codes other than this one value are logged as warnings.
                    if (updaterProcess.ExitCode != 0 && updaterProcess.ExitCode != -536870895)
                    {
                        Logger.Instance.LogWarningMessage(_entityIdentification, $"App version exit code {updaterProcess.ExitCode}");
                    }
                    Logger.Instance.Info(_entityIdentification, UpdateAvailable ? "In App Update Available" : "You are upto date");
                }
                else
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"This enviornment doesn't support upgrades ShowMSIUpdate {GlobalInstance.ShowMSIUpdate} in call status {GlobalInstance.CallIsOn}");
                    UpdateAvailable = false;
                    OnUpdateCheckCompleted?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
            finally
            {
                // Runs even when launching the updater throws, so the busy flag and the timer are
                // always reset.
                _isUpdateCheckStarted = false;
                _versionCheckTimer?.Stop();
            }
        }

        private bool StartUpgrade()
        {
            try
            {
                if (File.Exists(_msiUpdaterFilePath))
                {
                    StartUpdaterProcess(_msiUpdaterFilePath, GetUpgradeProcessOptions());
                    return true;
                }
                Logger.Instance.Info(_entityIdentification, $"Update File Missing {_msiUpdaterFilePath}");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the Process so the caller can read ExitCode, which is only meaningful when
        /// waiforExit was true. A null or empty path falls back to the same default updater path.
        /// </summary>
        private Process StartUpdaterProcess(string filePath, string options = null,bool waiforExit = false)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = _assemblyDirectoryPath + "\\DorriVoUpdater.exe";
            }

            Logger.Instance.Info(_entityIdentification, $"Starting updatecheck or upgrade with {filePath} options {options}");

            Process process = new Process();
            process.StartInfo.FileName = filePath;
            process.StartInfo.Arguments = options;
            process.Start();
            if (waiforExit)
            {
                process.WaitForExit();
            }
            return process;
        }

        private void EnableLogging()
        {
            if (!_isLoggingEnabled)
            {
                // Neither configuration call is waited on, so both can still be running when the
                // check process starts.
                StartUpdaterProcess(_msiUpdaterFilePath, "/set loglevel \"Error|Debug\"");

                StartUpdaterProcess(_msiUpdaterFilePath, "/set retryattempts 3");

                _isLoggingEnabled = true;
            }
        }

        private void InitVersionCheckTimer()
        {
            // The timer is created and its Tick handler attached only once; later calls just
            // restart it, so the handler never accumulates duplicate subscriptions.
            if (_versionCheckTimer == null)
            {
                _versionCheckTimer = new Timer();                
                // Four minutes, which is 240000 milliseconds.
                _versionCheckTimer.Interval = (int)TimeSpan.FromMinutes(4).TotalMilliseconds;
                _versionCheckTimer.Tick += OnversionCheckTimer_Tick;
            }
            _versionCheckTimer.Start();

            Logger.Instance.Info(_entityIdentification, "Version check timer started");
        }

        private void OnversionCheckTimer_Tick(object sender, EventArgs e)
        {
            // Only clears the busy flag. It does not start a new check; the next VersionCheck call
            // does that.
            _isUpdateCheckStarted = false;
        }

        private string GetUpgradeProcessOptions()
        {
            // The trailing space lets "-url" be appended directly; Trim removes it when no feed
            // URL is added.
            var options = "/silentall -reducedgui -nofreqcheck ";
            if (GlobalInstance.UserProfile != null && GlobalInstance.AppConfig?.IsPhasedRolloutEnabled == true)
            {
                // The internal feed takes precedence: a user whose email validates gets it even if
                // NORVITROLogin is also set.
                if (ServiceUtility.ValidateUserEmail(GlobalInstance.UserProfile.email ?? string.Empty))
                {
                    return options + $"-url {string.Format(_updateUrl, GlobalInstance.DomainName, "internal")}";
                }
                if (GlobalInstance.NORVITROLogin)
                {
                    return options + $"-url {string.Format(_updateUrl, GlobalInstance.DomainName, "enterprise")}";
                }
            }
            return options.Trim();
        }

        /// <summary>
        /// Mirrors GetUpgradeProcessOptions with the same feed selection, but uses /justcheck. For
        /// example, a user with a validated email gets "/justcheck -url " followed by the internal
        /// feed path.
        /// </summary>
        private string GetCheckUpdateProcessOptions()
        {

            if (GlobalInstance.UserProfile != null && GlobalInstance.AppConfig?.IsPhasedRolloutEnabled == true)
            {
                if (ServiceUtility.ValidateUserEmail(GlobalInstance.UserProfile.email ?? string.Empty))
                {
                    return $"/justcheck -url {string.Format(_updateUrl, GlobalInstance.DomainName, "internal")}";
                }
                if (GlobalInstance.NORVITROLogin)
                {
                    return $"/justcheck -url {string.Format(_updateUrl, GlobalInstance.DomainName, "enterprise")}";
                }
            }
            // Used when there is no profile or phased rollout is off, and when neither the email
            // nor the login condition matches.
            return "/justcheck";
        }
    }
}
