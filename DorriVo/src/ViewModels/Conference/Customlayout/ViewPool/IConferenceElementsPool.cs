/*
 * Declares a pool of FrameworkElements keyed by LayoutElementType. Get takes a type and an
 * IAssignment, and Release returns a view under its type.
 */
using DorriVo.Entities.Enums;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using System.Windows;


namespace NORVITRO.ViewModels.Conference.Customlayout.ViewPool
{
   public interface IConferenceElementsPool
   {
        FrameworkElement Get(LayoutElementType type, IAssignment assignment);

        void Release(FrameworkElement view, LayoutElementType type);
    }
}
