/*
 * Holds launch data: the arguments, a relaunch flag, a process id, the version and an uninstall
 * flag. ExistProcessData is built from a UriData and copies some of its values.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class UriData
    {
        public string[] Args { get; set; }
        public bool Relaunch { get; set; }
        public string ProcessID { get; set; }
        public string AppVersion { get; set; }
        public bool IsUninstall { get; set; }
        /// <summary>
        /// The constructor never sets this, so it stays null until assigned later.
        /// </summary>
        public string OldAppVersion { get; set; }

        public UriData(string[] args, bool relaunch, string appVersion, string processID = "", bool uninstall = false)
        {
            Args = args;
            Relaunch = relaunch;
            ProcessID = processID;
            AppVersion = appVersion;
            IsUninstall = uninstall;
        }
    }
    public class ExistProcessData
    {
        public string AliveProcessID { get; set; }
        public bool IsUninstall { get; set; }
        public UriData UriData { get; set; }
        /// <summary>
        /// Copies ProcessID and IsUninstall at construction, so later edits to the UriData are not
        /// reflected in them. A null argument throws NullReferenceException.
        /// </summary>
        public ExistProcessData(UriData uriData)
        {
            AliveProcessID = uriData.ProcessID;
            IsUninstall = uriData.IsUninstall;
            this.UriData = uriData;
        }
    }
}
