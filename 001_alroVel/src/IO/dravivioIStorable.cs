namespace alroVel.IO
{
    /// <summary>
    /// An object that a storage manager stores when it asks to be saved.
    /// </summary>
    public interface dravivioIStorable
    {
    }
}
