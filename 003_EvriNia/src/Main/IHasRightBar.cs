using System.Windows;

namespace EvriNia.Main
{
    /// <summary>
    /// Content of the main window that brings its own right bar.
    /// </summary>
    public interface IHasRightBar
    {
        FrameworkElement RightBar { get; }
    }
}
