namespace EvriNia.Main
{
    /// <summary>
    /// Shows or hides the main window's busy indicator.
    /// </summary>
    public class MainProgressMessage
    {
        public static readonly MainProgressMessage Show = new MainProgressMessage(true);
        public static readonly MainProgressMessage Hide = new MainProgressMessage(false);

        public bool IsBusy { get; private set; }

        private MainProgressMessage(bool isBusy)
        {
            IsBusy = isBusy;
        }
    }
}
