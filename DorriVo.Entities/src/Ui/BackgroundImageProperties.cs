/*
 * Describes one background image choice on top of ViewModelBase. CanDelete, IsImageSelected and
 * InPIPMode raise property-change notifications when set. The image, path, names and other flags
 * are plain properties, so bindings are not told when they change.
 */
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Ui {
  public class BackgroundImageProperties : ViewModelBase {
    public BitmapImage ImageSource { get; set; }
    public string PhysicalPath { get; set; }
    private bool _canDelete;
    public bool CanDelete {
      get { return _canDelete; }
      set {
        // No old-versus-new comparison is made, so assigning the same value still raises a
        // notification.
        _canDelete = value; RaisePropertyChanged(() => CanDelete);
      }
    }


    private bool _isImageSelected;
    public bool IsImageSelected {
      get { return _isImageSelected; }
      set {
        _isImageSelected = value; RaisePropertyChanged(() => IsImageSelected);
      }
    }

    public string Action { get; set; }
    public bool IsCustom { get; set; }
    public string ImageName { get; set; }
    public string TextLable { get; set; }
    public bool IsBlur { get; set; }

    private bool _inPIPMode;
    public bool InPIPMode {
      get { return _inPIPMode; }
      set {
        _inPIPMode = value; RaisePropertyChanged(() => InPIPMode);
      }
    }

    public string ImageRemoveName { get; set; }
  }

}
