using System;
using System.IO;

namespace DorriVo.Common
{
    /// <summary>
    /// Start-menu and startup shortcuts of the installed app, and clean-up of the folder an old
    /// ClickOnce install left under the publisher's name.
    /// </summary>
    public class ClickOnceHelper
    {
        private readonly string _publisherName;
        private readonly string _productName;

        public ClickOnceHelper(string publisherName, string productName)
        {
            _publisherName = publisherName;
            _productName = productName;
        }

        public string GetGenericShortcutPath() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), _productName + ".lnk");

        public string GetStartupShortcutPath() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), _productName + ".lnk");

        public void AddShortcutToStartup()
        {
            var shortcut = GetGenericShortcutPath();
            if (File.Exists(shortcut))
            {
                File.Copy(shortcut, GetStartupShortcutPath(), true);
            }
        }

        public void RemoveShortcutFromStartup()
        {
            if (File.Exists(GetStartupShortcutPath()))
            {
                File.Delete(GetStartupShortcutPath());
            }
        }

        public void RemoveClickOnceDirectoryFromPrograms()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), _publisherName);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
