namespace EvriNia.Main
{
    /// <summary>
    /// Which scroll bars the window that hosts a view shows for it.
    /// </summary>
    public class ScrollBarConfig
    {
        public bool HorizontalScrollBar { get; set; }

        public bool VerticalScrollBar { get; set; }
    }

    /// <summary>
    /// A view that chooses the scroll bars of the window that hosts it.
    /// </summary>
    public interface IHasScrollBarConfig
    {
        ScrollBarConfig ScrollBarConfig { get; }
    }
}
