/*
 * Pairs a view exposing DataContext with a view model holding it.
 */
using System.Windows;

namespace NORVITRO.Core
{
    public interface IView
    {
        object DataContext { get; set; }
    }

    public interface IViewModel
    {
        IView View { get; set; }
    }
}
