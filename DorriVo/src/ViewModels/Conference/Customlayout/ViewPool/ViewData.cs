/*
 * Pairs an overlay element with an optional video element and positions both through one
 * initializer, so the two layers of a participant get the same rectangle. ReusableViewPool builds
 * these with a canvas initializer, and for controls the video part is null.
 */
using System.Windows;
using DorriVo.Common;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.ViewPool
{
    public class ViewData
    {
        private static IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "ViewData" };
        internal delegate void Initializer(FrameworkElement element, double x, double y, double w, double h, bool enabled);
        private readonly FrameworkElement _overlay;
        private readonly FrameworkElement _video;
        private readonly Initializer _initializer;

        internal ViewData(FrameworkElement overlay, FrameworkElement video, Initializer initializer)
        {
            _overlay = overlay;
            _video = video;
            _initializer = initializer;
        }

        /// <summary>
        /// The casts are valid only for participant data: for a control the overlay is a Button or
        /// another view, so OverlayView throws InvalidCastException, while a null part returns
        /// null.
        /// </summary>
        internal ParticipantView VideoView()
        {
            return (ParticipantView) _video;
        }

        internal ParticipantView OverlayView()
        {
            return (ParticipantView) _overlay;
        }

        internal void Initialize(double x, double y, double w, double h, bool enabled)
        {
            try
            {
                Logger.Instance.Info(entityIdentification, $"_overlay: { _overlay?.GetHashCode()} {_overlay?.GetType()} _video: { _video?.GetHashCode()} {_video?.GetType()}, x, y, w, h, enabled: {x} {y} {w} {h} {enabled}");
                // Null parts are skipped, and exceptions from the initializer are logged and not
                // rethrown.
                if (_overlay!=null)
                {
                    _initializer(_overlay, x, y, w, h, enabled);
                }

                if (_video != null)
                {
                    _initializer(_video, x, y, w, h, enabled);
                }
                
            }
            catch (System.Exception e)
            {
                Logger.Instance.Error(entityIdentification, e, "Initialize");
            }
        }
    }
}
