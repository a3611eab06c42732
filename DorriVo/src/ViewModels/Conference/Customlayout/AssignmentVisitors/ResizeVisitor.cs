/*
 * Applies one fixed width and height to the video views of visited assignments, limited to views
 * hosted in a given WindowsFormsHost. The constructor captures the layout context, host and size;
 * each visit method hands the assignment's view and source object to Resize. Resize skips null
 * sources and views on other hosts, then calls ResizeView. Only remote camera assignments forward
 * their prime flag; local cameras and window shares use false.
 */
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using NORVITRO.Views.Conference;
using System.Collections.Generic;
using System.Windows.Forms.Integration;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    public class ResizeVisitor : IAssignmentVisitor
    {
        private readonly ILayoutContext _context;
        private readonly WindowsFormsHost _panelHost;
        private readonly uint _w;
        private readonly uint _h;

        public ResizeVisitor(ILayoutContext context, WindowsFormsHost panelHost, uint w, uint h)
        {
            _context = context;
            _panelHost = panelHost;
            _w = w;
            _h = h;
        }

        private void Resize(ParticipantView view, object camera, bool prime = false)
        {
            if (camera == null)
            {
                return;
            }
            
            // Views attached to a different host are left alone, so one visitor only resizes the
            // views of one panel.
            if (view?._panelHost != _panelHost)
            {
                return;
            }

            // ResizeView takes the size as a list ordered width then height, so a visitor built
            // with 640 and 360 passes [640, 360].
            var wh = new List<uint>();
            wh.Add(_w);
            wh.Add(_h);
            _context.ResizeView(view, camera, wh, prime);
        }

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            if (localCameraAssignment._localCamera == null)
            {
                return;
            }

            Resize(localCameraAssignment.VideoView, localCameraAssignment._localCamera);
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            Resize(remoteCameraAssignment.VideoView, remoteCameraAssignment._remoteCamera, remoteCameraAssignment._prime);
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            Resize(windowShareAssignment.VideoView, windowShareAssignment._remoteWindowShare);
        }
    }
}
