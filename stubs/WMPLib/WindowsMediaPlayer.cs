// Stand-in for WMPLib's WindowsMediaPlayer: a plain media player that keeps the file, the play count
// and volume it is given and whether it is playing; it plays no sound.
namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        public WindowsMediaPlayer()
        {
            controls = new PlayerControls();
        }

        /// <summary>The media file to play.</summary>
        public string URL { get; set; }

        public PlayerSettings settings { get; } = new PlayerSettings();

        public PlayerControls controls { get; }

        /// <summary>Stops playing and lets go of the media file.</summary>
        public void close()
        {
            controls.stop();
            URL = null;
        }
    }

    public class PlayerSettings
    {
        /// <summary>How many times the file is played.</summary>
        public int playCount { get; set; } = 1;

        /// <summary>Volume from 0 to 100.</summary>
        public int volume { get; set; } = 50;
    }

    public class PlayerControls
    {
        public bool IsPlaying { get; private set; }

        public void play()
        {
            IsPlaying = true;
        }

        public void stop()
        {
            IsPlaying = false;
        }
    }
}
