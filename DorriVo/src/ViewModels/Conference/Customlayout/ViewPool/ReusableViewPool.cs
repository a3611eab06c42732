/*
 * Hands out the elements for one layout pass while reusing what the canvases already show. The
 * constructor records each placeholder canvas's current children as a local pool. Get then returns
 * a ViewData: its video part is looked up by the assignment's camera object, and its overlay or
 * control part comes from the canvas's ConferenceElementsPool. ReleaseUnused, called after the
 * Gets, returns children that were not reclaimed to their pools and drops camera entries that were
 * not used in the pass. Reset clears every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.ViewPool
{
    public class ReusableViewPool
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "ReusableViewPool" };

        /// <summary>
        /// Supplied by the caller and changed in place: entries are added for new video views and
        /// removed in ReleaseUnused.
        /// </summary>
        private Dictionary<object, FrameworkElement> _viewsByCamera;
        private Canvas _overlayCanvas;
        private Canvas _videoCanvas;
        /// <summary>
        /// Video views claimed for a camera during this pass; ReleaseUnused keeps only camera
        /// entries whose view is listed here.
        /// </summary>
        private List<FrameworkElement> _usedViews = new List<FrameworkElement>();
        /// <summary>
        /// Holds each canvas's live Children collection, so adding or removing here changes what
        /// the canvas shows.
        /// </summary>
        private Dictionary<Canvas, UIElementCollection> _existingViews = new Dictionary<Canvas, UIElementCollection>();
        private Dictionary<Canvas, ConferenceElementsPool> _pools = new Dictionary<Canvas, ConferenceElementsPool>();
        /// <summary>
        /// Children present at construction that no Get has reclaimed yet; whatever remains at
        /// ReleaseUnused goes back to the element pools.
        /// </summary>
        private Dictionary<Canvas, List<FrameworkElement>> _localPools = new Dictionary<Canvas, List<FrameworkElement>>();
        private CameraObjectGetter _cameraObjectGetter = new CameraObjectGetter();

        internal ReusableViewPool(
            Dictionary<object, FrameworkElement> viewsByCamera,
            Canvas overlayCanvas,
            Canvas videoCanvas,
            IEnumerable<Tuple<Canvas, ConferenceElementsPool>> placeholders)
        {
            _viewsByCamera = viewsByCamera;
            _overlayCanvas = overlayCanvas;
            _videoCanvas = videoCanvas;
            foreach (var placeholder in placeholders)
            {
                var key = placeholder.Item1;
                // Null canvases are skipped; GetElement answers a null canvas with an untracked
                // bare FrameworkElement.
                if (key != null)
                {
                    _existingViews[key] = key.Children;
                    _localPools[key] = new List<FrameworkElement>(key.Children.Count);
                    foreach (FrameworkElement child in key.Children)
                    {
                        _localPools[key].Add(child);
                    }

                    _pools[key] = placeholder.Item2;
                }
            }
        }
        internal void ReleaseUnused()
        {
            // Release removes each element from the canvas children and puts it in the element
            // pool, but leaves the list being iterated alone, so the list is cleared afterwards in
            // one step.
            foreach (var key in _localPools.Keys)
            {
                foreach (var element in _localPools[key])
                {
                    Release(key, element, ConferenceElementsPool.GetType(element));
                }

                _localPools[key].Clear();
            }

            // Keys are copied with ToList because entries are removed inside the loop. For
            // example, if cameras A and B are mapped but only A's view was claimed, only A
            // remains.
            foreach (var camera in _viewsByCamera.Keys.ToList())
            {
                var view = _viewsByCamera[camera];
                if (!_usedViews.Contains(view))
                {
                    _viewsByCamera.Remove(camera);
                }
            }
        }

        private Object GetCameraObject(IAssignment assignment)
        {
            if (assignment == null)
            {
                return null;
            }

            // One getter instance is shared, so the camera is read straight after Accept, before
            // another assignment can overwrite it.
            assignment.Accept(_cameraObjectGetter);
            return _cameraObjectGetter._camera;
        }

        private FrameworkElement GetVideoElement(LayoutElementType type, IAssignment assignment)
        {
            var canvas = _videoCanvas;
            FrameworkElement element = null;
            var key = GetCameraObject(assignment);
            if (key != null && _viewsByCamera.ContainsKey(key))
            {
                var tempElement = _viewsByCamera[key];
                // A cached view is reused only if its tagged type matches; otherwise a new element
                // is made and replaces the cached one in the map.
                if (ConferenceElementsPool.GetType(tempElement) == type)
                {
                    element = tempElement;
                    // Taken out of the local pool so ReleaseUnused will not hand it back, and
                    // marked used so its camera entry survives.
                    _localPools[canvas].Remove(element);
                    _usedViews.Add(element);
                }
            }


            if (element != null)
            {
                Logger.Instance.Info(_entityIdentification, $"Returning existing object: { element.GetHashCode()} for type {type}");
                return element;
            }
            // New video elements go onto the canvas; without a camera object they are neither
            // mapped nor marked used.
            element =_pools[canvas].Get(type,assignment);
            _existingViews[canvas].Add(element);
            if (key != null)
            {
                _viewsByCamera[key] = element;
                _usedViews.Add(element);
            }

            Logger.Instance.Info(_entityIdentification, $"Returning new object: { element.GetHashCode()} for type {type}");
            return element;
        }

       

        private FrameworkElement GetElement(Canvas canvas, LayoutElementType type, IAssignment assignment)
        {
            // Returned when the canvas is null, or when the canvas has no pool, in which case this
            // bare element is also added to the canvas children.
            FrameworkElement element=new FrameworkElement();
            if (canvas == null)
            {
                return element;
            }
            
            // The first leftover child of the requested type is released into the pool just before
            // Get. Because the pool returns its oldest element first, the element handed out may
            // be an earlier pooled one and not this child.
            if (CheckViewExistInLocalPool(canvas))
            {
                foreach (var child in _localPools[canvas])
                {
                    if (ConferenceElementsPool.GetType(child) == type)
                    {
                        _localPools[canvas]?.Remove(child);
                        Release(canvas, child, type);
                        break;
                    }
                }
            }

            if (CheckViewInPool(canvas))
            {
                element = _pools[canvas].Get(type,assignment);
            }

            if (CheckViewExist(canvas))
            {
                _existingViews[canvas].Add(element);
            }

            return element;
        }

        /// <summary>
        /// These checks return false when the map is null after Reset, when it is empty, or when it
        /// lacks the canvas.
        /// </summary>
        private bool CheckViewInPool(Canvas canvas)
        {
            return _pools?.Any() == true && _pools.ContainsKey(canvas);
        }
        private bool CheckViewExistInLocalPool(Canvas canvas)
        {
            return _localPools?.Any() == true && _localPools.ContainsKey(canvas);
        }
        private bool CheckViewExist(Canvas canvas)
        {
            return _existingViews?.Any()==true && _existingViews.ContainsKey(canvas);
        }

        private ViewData.Initializer CreateCanvasInitializer()
        {
            return (element, x, y, w, h, enabled) =>
            {
                try
                {
                    // Negative sizes are clamped to zero, e.g. w=-4 and h=30 gives 0 by 30; x, y
                    // and enabled are applied as given.
                    var width = w < 0 ? 0 : w;
                    var height = h < 0 ? 0 : h;
                    Canvas.SetLeft(element, x);
                    Canvas.SetTop(element, y);
                    element.Width = width;
                    element.Height = height;
                    element.IsEnabled = enabled;
                    Logger.Instance.Info(_entityIdentification,
                        $"CreateCanvasInitializer: x:{x}, y:{y}, w:{w}, h:{h}, enabled: {enabled}, element: {element.GetHashCode()}");

                }
                catch (Exception ex)
                {
                    // Failures are logged with the inputs and are not rethrown.
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"CreateCanvasInitializer: x:{x}, y:{y}, w:{w}, h:{h}, enabled: {enabled}, element: {element.GetHashCode()}");
                    Logger.Instance.Error(_entityIdentification, ex,"CreateCanvasInitializer");
                }
            };
        }

        private ViewData GetParticipant(LayoutElementType type, IAssignment assignment)
        {
            try
            {
                // Any exception in either lookup, for example the video canvas missing from the
                // maps, is logged and yields null instead of a ViewData.
                var video = GetVideoElement(type, assignment);
                var overlay = GetElement(_overlayCanvas, type,assignment);
                return new ViewData(overlay, video, CreateCanvasInitializer());
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, "GetParticipant");
            }

            return null;
        }

        private ViewData GetControl(LayoutElementType type)
        {
            try
            {
                var element = GetElement(_overlayCanvas, type,null);
                // Controls have only an overlay part, so the video is null and ViewData.Initialize
                // skips it.
                return new ViewData(element, null, CreateCanvasInitializer());
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, "GetControl");
            }

            return null;
        }

        public ViewData Get(LayoutElementType type, IAssignment assignment)
        {
            switch (type)
            {
                case LayoutElementType.Participant:
                    return GetParticipant(type, assignment);
                case LayoutElementType.NextPageButton:
                case LayoutElementType.PreviousPageButton:
                case LayoutElementType.SpeakingLabel:
                case LayoutElementType.OutCallProfile:
                    return GetControl(type);
            }

            return null;
        }

        private void Release(Canvas canvas, FrameworkElement view, LayoutElementType type)
        {
            try
            {
                ConferenceElementsPool.EnsureType(view, type);
                // Only a view currently on the canvas is pooled, so releasing a view that was
                // never added, or was already released, changes nothing.
                if (_existingViews[canvas].Contains(view) && _pools.ContainsKey(canvas))
                {
                    _existingViews[canvas].Remove(view);
                    _pools[canvas].Release(view, type);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, "Release");
            }
        }
        internal void Reset()
        {
            // Drops every reference, including the caller's camera map, without releasing any
            // element.
            _viewsByCamera=null;
            _usedViews = null;
            _overlayCanvas = null;
            _videoCanvas = null;
            _existingViews = null;
            _pools = null;
            _localPools = null;
            _cameraObjectGetter = null;
        }
    }
}
