using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DorriVo.Entities.Ui;

namespace NORVITRO.CustomControls
{
    /// <summary>
    /// A round profile picture: the user's picture when ProfilePicture names a usable address,
    /// otherwise the initials on the user's fill colour.
    /// </summary>
    public class CachedProfilePic : Grid
    {
        private readonly Ellipse _circle = new Ellipse();
        private readonly TextBlock _initials = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White };
        private readonly Ellipse _picture = new Ellipse { Visibility = Visibility.Collapsed };

        public CachedProfilePic()
        {
            Children.Add(_circle);
            Children.Add(_initials);
            Children.Add(_picture);
        }

        /// <summary>
        /// Shows the picture when ProfilePicture is an absolute http(s) or file address; anything
        /// else (the "noprofilepic" default, an empty or relative value) shows the initials.
        /// </summary>
        public void ValidateUrl(ProfilePicInfo profilePicInfo)
        {
            _circle.Fill = profilePicInfo.FillBrush;
            _initials.Text = profilePicInfo.Initials;
            _picture.Visibility = Visibility.Collapsed;
            if (Uri.TryCreate(profilePicInfo.ProfilePicture, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.IsFile))
            {
                _picture.Fill = new ImageBrush(new BitmapImage(uri)) { Stretch = Stretch.UniformToFill };
                _picture.Visibility = Visibility.Visible;
            }
        }
    }
}
