using System;
using System.Configuration;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace DolphinClass.Velsatec.WinForm.Common;

public static class Update
{
    /// <summary>
    /// True when the version published at the "UpdateUrl" setting (a text holding a version such as
    /// 1.2.0.0) is newer than this program's. Without the setting, or while the address does not
    /// answer, the program starts as it is.
    /// </summary>
    public static bool IsNewVersion()
    {
        string url = ConfigurationManager.AppSettings["UpdateUrl"];
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }
        try
        {
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {
                Version latest = Version.Parse(client.GetStringAsync(url).GetAwaiter().GetResult().Trim());
                return latest > Assembly.GetExecutingAssembly().GetName().Version;
            }
        }
        catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
        {
            return false;
        }
    }
}
