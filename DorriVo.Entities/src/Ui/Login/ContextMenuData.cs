/*
 * Describes one context-menu entry for binding: checked, enabled and required flags, plus a name,
 * a label and an icon. Each setter stores its value and raises PropertyChanged with its property
 * name on every assignment, even for an unchanged value.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Ui.Login
{
    public  class ContextMenuData : ViewModelBase
    { 
            private bool _isChecked;
            public bool IsChecked
            {
                get
                {
                    return _isChecked;
                }
                set
                {
                    _isChecked = value;
                    // The name passed must match the property exactly, or bound controls never see
                    // the change.
                    this.RaisePropertyChanged("IsChecked");
                }
            }

            /// <summary>
            /// Starts true, unlike the other flags, so a new entry is enabled until a caller turns
            /// it off.
            /// </summary>
            private bool _isEnabled = true;

            public bool IsEnabled
            {
                get
                {
                    return _isEnabled;
                }
                set
                {
                    _isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
            /// <summary>
            /// Name and Label are separate strings that both start null; setting one leaves the
            /// other unchanged.
            /// </summary>
            private string _name;
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
            private string _label;
            public string Label
            {
                get
                {
                    return _label;
                }
                set
                {
                    _label = value;
                    this.RaisePropertyChanged("Label");
                }
            }

            /// <summary>
            /// Stored and raised like the other flags; nothing in this class reads it to change
            /// IsEnabled or IsChecked.
            /// </summary>
            private bool _isRequired;
            public bool IsRequired
            {
                get
                {
                    return _isRequired;
                }
                set
                {
                    _isRequired = value;
                    this.RaisePropertyChanged("IsRequired");
                }
            }
            private string _icon;
            public string Icon
            {
                get
                {
                    return _icon;
                }
                set
                {
                    _icon = value;
                    this.RaisePropertyChanged("Icon");
                }
            }
    }
}
