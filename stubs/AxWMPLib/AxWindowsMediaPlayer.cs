// Stand-in for AxWMPLib's AxWindowsMediaPlayer: a Windows Forms control that keeps the address it is
// given, whether it plays it and its playlist; it shows and plays nothing.
using System.Collections.Generic;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control
    {
        private string _url;

        public bool stretchToFit { get; set; }

        public PlayerSettings settings { get; } = new PlayerSettings();

        public PlayerControls Ctlcontrols { get; } = new PlayerControls();

        public Playlist currentPlaylist { get; } = new Playlist();

        /// <summary>The media address; setting it adds it to the playlist and plays it when autoStart is on.</summary>
        public string URL
        {
            get { return _url; }
            set
            {
                _url = value;
                currentPlaylist.Items.Add(value);
                if (settings.autoStart)
                {
                    Ctlcontrols.play();
                }
            }
        }

        /// <summary>Stops playing and lets go of the media.</summary>
        public void close()
        {
            Ctlcontrols.stop();
            _url = null;
        }
    }

    public class PlayerSettings
    {
        public bool autoStart { get; set; } = true;
    }

    public class PlayerControls
    {
        public bool IsPlaying { get; private set; }

        public void play() => IsPlaying = true;

        public void stop() => IsPlaying = false;
    }

    public class Playlist
    {
        public List<string> Items { get; } = new List<string>();

        public void clear() => Items.Clear();
    }
}
