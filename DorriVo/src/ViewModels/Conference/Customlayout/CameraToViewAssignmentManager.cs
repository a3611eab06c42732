using System;
using System.Collections.Generic;
using System.Linq;
using DorriVo.Common;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
    /// <summary>
    /// a structure that stores parameters that call the AssignCamera
    /// </summary>
    public struct CameraToViewParam
    {
        public List<ParticipantView> PreviouslyAllocatedViews { get; set; }
        public object Camera { get; set; }
        public ParticipantView NewCameraView { get; set; }
        public UInt32 Width { get; set; }
        public UInt32 Height { get; set; }
    }
    /// <summary>
    /// a manager class that stores mapping between cameras and view, and its dimension
    /// </summary>
    public class CameraToViewAssignmentManager
    {
        private readonly IEntityIdentification _entityIdentification;
        #region storage

        private readonly Dictionary<object, ParticipantView> _cameraViews = new Dictionary<object, ParticipantView>();
        private readonly Dictionary<ParticipantView, CameraGeometry> _viewSizes = new Dictionary<ParticipantView, CameraGeometry>();
        private bool _displayCropped = true;

        /// <summary>
        /// dimension structure
        /// </summary>
        internal struct CameraGeometry
        {
            internal readonly UInt32 _w;
            internal readonly UInt32 _h;
            internal readonly bool _displayCropped;

            internal CameraGeometry(UInt32 w, UInt32 h, bool displayCropped)
            {
                _w = w;
                _h = h;
                _displayCropped = displayCropped;
            }
        }

        public CameraToViewAssignmentManager(IEntityIdentification entityIdentification)
        {
            _entityIdentification = entityIdentification;

        }

        /// <summary>
        /// add a mapping to a camera and parameter such as size and view
        /// </summary>
        /// <param name="camera">camera object</param>
        /// <param name="view">parent view from <see cref="ParticipantView"/> </param>
        /// <param name="w">width of video</param>
        /// <param name="h">height of video</param>
        /// <param name="displayCropped">if true means video should renders in cropped format</param>
        private void Add(object camera, ParticipantView view, UInt32 w, UInt32 h, bool displayCropped)
        {
            _cameraViews.Add(camera, view);
            _viewSizes.Add(view, new CameraGeometry(w, h, displayCropped));
        }
        /// <summary>
        /// remove the mapping of a camera and parameter
        /// </summary>
        /// <param name="camera">camera object</param>
        /// <param name="cameraView">parent view from <see cref="ParticipantView"/> </param>
        private void Remove(object camera, ParticipantView cameraView)
        {
            _cameraViews.Remove(camera);
            _viewSizes.Remove(cameraView);
        }

        /// <summary>
        /// remove the mapping of a specific view
        /// </summary>
        /// <param name="view">parent view from <see cref="ParticipantView"/> </param>
        private bool Remove(ParticipantView view)
        {
            if (view == null || !_viewSizes.ContainsKey(view))
            {
                return false;
            }
            _viewSizes.Remove(view);
            // Removal breaks out of the loop right after it, so the enumerator is never advanced
            // over a changed dictionary; at most one camera is unmapped per view.
            foreach (KeyValuePair<object, ParticipantView> keyValue in _cameraViews)
            {
                if (keyValue.Value == view)
                {
                    _cameraViews.Remove(keyValue.Key);
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// get the view of a camera 
        /// </summary>
        /// <param name="camera">camera object</param>
        /// <returns></returns>
        private ParticipantView GetView(object camera)
        {
            return !_cameraViews.ContainsKey(camera) ? null : _cameraViews[camera];
        }
        /// <summary>
        /// check if the mapping camera exists
        /// </summary>
        /// <param name="camera">camera object</param>
        /// <returns></returns>
        private bool IsCameraExist(object camera)
        {
            return _cameraViews.ContainsKey(camera);
        }

        /// <summary>
        /// check if camera is assigned to view
        /// </summary>
        /// <param name="camera">camera object</param>
        /// <param name="cameraView">parent view from <see cref="ParticipantView"/> </param>
        /// <returns></returns>
        private bool IsCameraView(object camera, ParticipantView cameraView)
        {
            return _cameraViews[camera] == cameraView;
        }

        /// <summary>
        /// gets the camera dimension
        /// </summary>
        /// <param name="camera">camera object</param>
        /// <param name="cameraView">parent view from <see cref="ParticipantView"/> </param>
        /// <returns></returns>
        private CameraGeometry GetSize(object camera, ParticipantView cameraView)
        {
            return _viewSizes[cameraView];
        }
        #endregion
        /// <summary>
        /// a delegate to call the native AssignCamera
        /// </summary>
        /// <param name="handle">panel Handle</param>
        /// <param name="displayCropped">crop the video</param>
        internal delegate void AssignCamera(IntPtr handle, bool displayCropped);

        /// <summary>
        /// a delegate to call the native ConfigureView
        /// </summary>
        /// <param name="handle">panel handle</param>
        /// <param name="w">width</param>
        /// <param name="h">height</param>
        internal delegate void ConfigureView(IntPtr handle, UInt32 w, UInt32 h);

        /// <summary>
        /// a delegate to call the native HideView 
        /// </summary>
        /// <param name="handle">panel handle</param>
        internal delegate void HideView(IntPtr handle);

        /// <summary>
        /// a wrapper call to the native ConfigureView 
        /// </summary>
        /// <param name="view">parent view from <see cref="ParticipantView"/> </param>
        /// <param name="camera">camera object</param>
        /// <param name="w">width</param>
        /// <param name="h">height</param>
        /// <param name="configureView">pass in the native call</param>
        internal void ResizeView(ParticipantView view, object camera, UInt32 w, UInt32 h, ConfigureView configureView, bool doNothingIfViewChanged = false)
        {
            if (!IsCameraExist(camera) || !IsCameraView(camera, view))
            {
                return;
            }

            CameraGeometry cameraGeometry = GetSize(camera, view);
            Logger.Instance.Info(_entityIdentification, $"Panel handle: {view._panel.Handle} camera size ({cameraGeometry._w}, {cameraGeometry._h}) vs input size ({w}, {h}),");
            if (cameraGeometry._w != w || cameraGeometry._h != h)
            {
                Remove(camera, view);
                Add(camera, view, w, h, _displayCropped);
                Logger.Instance.Info(_entityIdentification, $"configureView HWND Handle: {view._panel.Handle}");
                configureView.Invoke(view._panel.Handle, w, h);
            }
        }

        /// <summary>
        /// a wrapper call to the native AssignCamera
        /// </summary>
        /// <param name="cameraToViewParam"></param>
        /// <param name="assignCamera"></param>
        /// <param name="hideView"></param>
        /// <param name="configureView"></param>
        internal void Assign(CameraToViewParam cameraToViewParam, AssignCamera assignCamera, HideView hideView, ConfigureView configureView)
        {
            //if camera is null, then hide the old view
            if(cameraToViewParam.Camera == null)
            {
                cameraToViewParam.PreviouslyAllocatedViews.Remove(cameraToViewParam.NewCameraView);
                if (Remove(cameraToViewParam.NewCameraView))
                {
                    Logger.Instance.Info(_entityIdentification, "Assign > hideView(newCameraView._panel.Handle) null == camera >>", true);
                    hideView.Invoke(cameraToViewParam.NewCameraView._panel.Handle);
                    Logger.Instance.Info(_entityIdentification, "Assign > hideView(newCameraView._panel.Handle) null == camera <<", true);
                }
                return;
            }
            //a lambda to call camera native function AssignCamera
            void AddCamera(List<ParticipantView> oldViews, ParticipantView v)
            {
                oldViews.Remove(v);
                Logger.Instance.Info(_entityIdentification, $"assignCamera 1 HWND Handle: {v._panel.Handle}");
                assignCamera(v._panel.Handle, _displayCropped);

            }
            ParticipantView oldCameraView = GetView(cameraToViewParam.Camera);
            //remove current mapping if rendering a diff view
            if (oldCameraView != cameraToViewParam.NewCameraView)
            {
                cameraToViewParam.PreviouslyAllocatedViews.Remove(cameraToViewParam.NewCameraView);
                if (Remove(cameraToViewParam.NewCameraView))
                {
                    Logger.Instance.Info(_entityIdentification, $"Assign > hideView(newCameraView._panel.Handle) oldCameraView != newCameraView >>", true);
                    hideView.Invoke(cameraToViewParam.NewCameraView._panel.Handle);
                    Logger.Instance.Info(_entityIdentification, $"Assign > hideView(newCameraView._panel.Handle) oldCaneraView != newCameraView <<", true);
                }
            }

            //if the video is not yet render the map to a new view
            if (oldCameraView == null)
            {
                if (cameraToViewParam.NewCameraView == null)
                {
                    return;
                }
                // The map entry is added before the native assign so later calls see the camera as
                // placed.
                Add(cameraToViewParam.Camera, cameraToViewParam.NewCameraView, cameraToViewParam.Width,
                    cameraToViewParam.Height, _displayCropped);
                AddCamera(cameraToViewParam.PreviouslyAllocatedViews, cameraToViewParam.NewCameraView);
                Logger.Instance.Info(_entityIdentification, $"configureView 1 HWND Handle: {cameraToViewParam.NewCameraView?._panel.Handle}");
                // A null target panel is never mapped or passed to AddCamera; it returns above.
                if(cameraToViewParam.NewCameraView!=null)
                    configureView(cameraToViewParam.NewCameraView._panel.Handle, cameraToViewParam.Width, cameraToViewParam.Height);
            }
            //else if the camera already renders in this view, only resize it
            else if ( oldCameraView == cameraToViewParam.NewCameraView)
            {
                Logger.Instance.Info(_entityIdentification, $"Camera already assigned to {cameraToViewParam.NewCameraView._panel.Handle}, resize new camera");
                // Same panel: kept out of the release list and only resized if its size changed.
                cameraToViewParam.PreviouslyAllocatedViews.Remove(oldCameraView);
                ResizeView(cameraToViewParam.NewCameraView, cameraToViewParam.Camera, cameraToViewParam.Width, cameraToViewParam.Height, configureView, false);
            }
            //swap out the mapping to a different view and call native HideView
            else
            {
                // Camera moves panels: the old panel is unmapped and hidden before the new one is
                // assigned and sized.
                cameraToViewParam.PreviouslyAllocatedViews.Remove(oldCameraView);
                Remove(cameraToViewParam.Camera, oldCameraView);
                Logger.Instance.Info(_entityIdentification, $"Assign > hideView(oldCameraView._panel.Handle); >>", true);
                hideView(oldCameraView._panel.Handle);
                Logger.Instance.Info(_entityIdentification, $"Assign > hideView(oldCameraView._panel.Handle); <<", true);
                Add(cameraToViewParam.Camera, cameraToViewParam.NewCameraView, cameraToViewParam.Width,
                    cameraToViewParam.Height, _displayCropped);
                AddCamera(cameraToViewParam.PreviouslyAllocatedViews, cameraToViewParam.NewCameraView);
                Logger.Instance.Info(_entityIdentification, $"configureView 2 HWND Handle: {cameraToViewParam.NewCameraView?._panel.Handle}");
                configureView(cameraToViewParam.NewCameraView._panel.Handle, cameraToViewParam.Width, cameraToViewParam.Height);
            }

        }

        /// <summary>
        /// remove a list of views from camera map and hide the view
        /// </summary>
        /// <param name="views">list of targeted view</param>
        /// <param name="hideView">native call to hide view</param>
        internal void Remove(List<ParticipantView> views, HideView hideView)
        {
            foreach (var v in views)
            {
                if (Remove(v))
                {
                    Logger.Instance.Info(_entityIdentification, $"Remove > hideView(v._panel.Handle); >>", true);
                    hideView(v._panel.Handle);
                    Logger.Instance.Info(_entityIdentification, $"Remove > hideView(v._panel.Handle); <<", true);
                }
            }
        }

        /// <summary>
        /// Affects only later Add calls; panels already mapped keep the crop mode they were given.
        /// </summary>
        internal void SetDiplayCropped(bool displayCropped)
        {
            _displayCropped = displayCropped;
        }
    }
}
