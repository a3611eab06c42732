using DorriVo.Common.Properties;
using System.ComponentModel;
using System.Globalization;

namespace DorriVo.Common
{
    /// <summary>
    /// The app's texts and icon paths in the chosen UI language. Bindings to the instance
    /// refresh when Culture changes.
    /// </summary>
    public partial class DorriVoResourceLoader : INotifyPropertyChanged
    {
        public static DorriVoResourceLoader Instance { get; } = new DorriVoResourceLoader();

        public event PropertyChangedEventHandler PropertyChanged;

        public string this[string key] => Resources.ResourceManager.GetString(key, Resources.Culture) ?? key;

        public CultureInfo Culture
        {
            get => Resources.Culture ?? CultureInfo.CurrentUICulture;
            set
            {
                Resources.Culture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }
    }
}
