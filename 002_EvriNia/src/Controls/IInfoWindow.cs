namespace EvriNia.Controls
{
    /// <summary>
    /// The window a dialog's view is shown in; the dialog closes it with its result.
    /// </summary>
    public interface IInfoWindow
    {
        void CloseWithResult(object result);
    }
}
