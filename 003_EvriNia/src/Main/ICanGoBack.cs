namespace EvriNia.Main
{
    /// <summary>
    /// Content of the main window that can go back to the content shown before it; the main window
    /// gives it the GoBackAction when it first shows it.
    /// </summary>
    public interface ICanGoBack
    {
        GoBackAction GoBackAction { get; set; }

        void GoBack();
    }
}
