using System.Windows.Controls;

namespace EvriNia.Training
{
    /// <summary>
    /// The base of the ride views; the view model is its DataContext.
    /// </summary>
    public class TrainingBase : UserControl
    {
    }
}
