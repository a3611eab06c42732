using System;
using GalaSoft.MvvmLight.CommandWpf;

namespace NORVITRO.Utilities
{
    /// <summary>
    /// Command taking the binding's parameter, with an optional can-execute check.
    /// </summary>
    public class ModelClass : RelayCommand<object>
    {
        public ModelClass(Action<object> execute, Func<object, bool> canExecute = null)
            : base(execute, canExecute, true)
        {
        }
    }
}
