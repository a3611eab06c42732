/*
 * Carries the current layout type to handlers of a layout change; the value is fixed at
 * construction.
 */
using System;
using DorriVo.Entities.Enums;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
    public class LayoutChangeEventArgs : EventArgs
    {
        public LayoutType CurrentLayoutType { get; }

        public LayoutChangeEventArgs(LayoutType currentLayout)
        {
            CurrentLayoutType = currentLayout;
        }
    }
}
