/*
 * Binds a person's avatar data, and every bindable property raises a change notification. Setting
 * UserId recomputes IsGuest from the gu- prefix, and setting Name fills Initials and FillBrush
 * through EntityUtility. UpdateProfilePicData queues work on the WPF dispatcher. That work
 * normalizes the picture path and stores a new ProfilePicInfo snapshot in ProfilePicData. Bindings
 * read the snapshot, so a picture change shows only after that queued work has run.
 */
using GalaSoft.MvvmLight;
using DorriVo.Constant;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace DorriVo.Entities.Ui
{
    public class ProfilePicInfo : ViewModelBase
    {
        #region Private Members

        private string _userId;
        private string _name;
        private string _profilePicture = "noprofilepic";
        // A Brush, kept in an object field so the class loads where WPF is absent (the tests under Mono).
        private object _fillBrush;
        private string _initials;
        private bool _isGuest;
        private ProfilePicInfo _profilePicData;
        private double _initialHeight;
        private int _initialFontSize;
        private string _lName;
        /// <summary>
        /// The collection is created up front, so ContextMenuCollection is never null unless
        /// someone assigns null.
        /// </summary>
        ObservableCollection<Login.ContextMenuData> _contextMenuCollection = new ObservableCollection<Login.ContextMenuData>();
        private double _reactionHeight;
        private ResponseModels.ImageMeta _imageMeta;

        
        #endregion

        #region Public Members

        public string UserId
        {
            get => _userId;
            set
            {
                _userId = value;
                // IsGuest follows every UserId assignment: gu-42 gives true, while u-42 or null
                // gives false.
                IsGuest = IsGuestUser();
                RaisePropertyChanged(() => UserId);
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // The literal name UnitTest skips the EntityUtility calls, so Initials and
                // FillBrush keep their previous values for it.
                if (_name != "UnitTest")
                {
                    SetInitialsAndFillBrush();
                }

                RaisePropertyChanged(() => Name);
            }
        }
        public Brush FillBrush
        {
            // _fillBrush is written only by this setter, so it holds a Brush or null and the cast
            // succeeds.
            get => (Brush)_fillBrush;
            set
            {
                _fillBrush = value;
                RaisePropertyChanged(() => FillBrush);
            }
        }

        public string Initials
        {
            get => _initials;
            set
            {
                _initials = value;
                RaisePropertyChanged(() => Initials);
            }
        }
        
        public string ProfilePicture
        {
            get => _profilePicture;
            set
            {
                _profilePicture = value;
                RaisePropertyChanged(() => ProfilePicture);
            }
        }

        public bool IsGuest
        {
            get => _isGuest;
            set
            {
                _isGuest = value;
                RaisePropertyChanged(() => IsGuest);
            }
        }
        public ProfilePicInfo ProfilePicData
        {
            get => _profilePicData;
            set
            {
                _profilePicData = value;
                RaisePropertyChanged(() => ProfilePicData);
            }
        }
        public double InitialHeight
        {
            get => _initialHeight;
            set
            {
                _initialHeight = value;
                RaisePropertyChanged(() => InitialHeight);
            }
        }

        public int InitialFontSize
        {
            get => _initialFontSize;
            set
            {
                _initialFontSize = value;
                RaisePropertyChanged(() => InitialFontSize);
            }
        }

        /// <summary>
        /// Null or empty input is stored as an empty string, so LName returns null only before its
        /// first assignment, and this setter raises no notification.
        /// </summary>
        public string LName { get => _lName; set { _lName = string.IsNullOrEmpty(value) ? string.Empty : value; } }

        public Uri Uri { get; set; }
        public string ProfileName { get; set; }
        public string LocalFilePath { get; set; }
        public string DirectoryPath { get; set; }
        public string TempProfilePicPath { get; set; }

        public ObservableCollection<Login.ContextMenuData> ContextMenuCollection
        {
            get { return _contextMenuCollection; }
            set
            {
                _contextMenuCollection = value;
                RaisePropertyChanged(() => ContextMenuCollection);
            }
        }

        public double ReactionHeight
        {
            get => _reactionHeight;
            set
            {
                _reactionHeight = value;
                RaisePropertyChanged(() => ReactionHeight);
            }
        }



        public ResponseModels.ImageMeta ImageMeta
        {
            get => _imageMeta;
            set
            {
                _imageMeta = value;
                RaisePropertyChanged(() => ImageMeta);
            }
        }
        #endregion

        #region Constructors
        public ProfilePicInfo()
        {
        }
        
        public ProfilePicInfo(string name, string profilePicture)
        {
            Name = name;
            ProfilePicture = profilePicture;
        }

        /// <summary>
        /// Name is set first and picks a brush; FillBrush is then replaced by the parsed
        /// colourCode, so the explicit colour wins. BrushConverter accepts forms such as #FF0000 or
        /// Red, and an unparsable string throws.
        /// </summary>
        public ProfilePicInfo(string name, string profilePicture, string colourCode)
        {
            Name = name;
            ProfilePicture = profilePicture;
            var bc = new BrushConverter();
            FillBrush = (SolidColorBrush)bc.ConvertFrom(colourCode);


        }
        #endregion

        #region Public Methods

        public virtual void UpdateProfilePicData(bool isForceUpdate = false)
        {

            // BeginInvoke returns at once and the body runs later on the UI thread; when
            // Application.Current is null, as in tests without WPF, nothing is queued.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any exception in the body is swallowed, and because ProfilePicData is assigned
                // last, a failure leaves the old snapshot in place.
                try
                {
                
                    // The comparison runs before normalizing. For example, ProfilePicture pics/u1
                    // becomes pics/u1/profile.png on the first run, and the next run then matches
                    // and returns early. isForceUpdate always rebuilds.
                    if (_profilePicData?.ProfilePicture == _profilePicture && !isForceUpdate)
                    {
                        return;
                    }
               
                    // SetProfilePicture rewrites the _profilePicture field directly, so
                    // ProfilePicture raises no notification for the added suffix.
                    SetProfilePicture();

                    // The snapshot's own Name setter computes its initials and brush from the name
                    // instead of copying FillBrush. InitialHeight, ReactionHeight and ImageMeta
                    // are not carried over.
                    ProfilePicData = new ProfilePicInfo(_name, _profilePicture)
                    {
                        UserId = _userId,
                        IsGuest = IsGuestUser(),
                        InitialFontSize = _initialFontSize
                    };
                }
                catch (Exception)
                {
                    //Suppress Exception while setting image
                }
            }));
        }

        #endregion

        private void SetProfilePicture()
        {
            // Empty, null and guest pictures all become Constants.NoProfilePic, so a guest never
            // shows a stored picture.
            if (string.IsNullOrEmpty(_profilePicture) || IsGuestUser())
            {
                _profilePicture = Constants.NoProfilePic;
            }

            if (_profilePicture != Constants.NoProfilePic)
            {
                // The Contains check keeps the suffix from being added twice on repeated runs; for
                // example, pics/u1/profile.png stays as it is.
                if (_profilePicture?.Contains(@"/profile.png") == false)
                {
                    _profilePicture += @"/profile.png";
                }
            }
        }

        /// <summary>
        /// Returns true only for a non-null id starting with gu- in that case; for example, GU-1 or
        /// null gives false.
        /// </summary>
        private bool IsGuestUser() => _userId?.StartsWith("gu-") ?? false;

        /// <summary>
        /// Both values go through their properties, so each one raises its own change notification.
        /// </summary>
        private void SetInitialsAndFillBrush()
        {
            Initials = EntityUtility.GetInitialsFromName(_name, false);
            FillBrush = EntityUtility.GetRandomColourForEllipse(_name);
        }
    }
}
